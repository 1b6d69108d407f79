using System;
using UniRx;

namespace PrimeFramework.Semantic
{
	/// <summary>
	/// Record that exposes its saver and cold save and load observables.
	///     スクリプタブルオブジェクトの一部のデータを保存する処理を加える。
	/// </summary>
	public interface IActiveRecord<T> where T : class
	{
		ISaver Saver { get; }

		/// <summary>
		/// Save and load are exposed as streams for asynchronous completion.
		/// </summary>
		IObservable<Unit> SaveAsObservable();

		IObservable<Unit> LoadAsObservable();
	}
}
