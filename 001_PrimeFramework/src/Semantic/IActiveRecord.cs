using System;

namespace PrimeFramework.Semantic
{
	/// <summary>
	/// Record that exposes its saver and cold save and load observables.
	/// </summary>
	public interface IActiveRecord<T> where T : class
	{
		ISaver Saver { get; }
		UniRx.IObservable<UniRx.Unit> SaveAsObservable();
		UniRx.IObservable<UniRx.Unit> LoadAsObservable();
	}
}
