/*
 * Collects serializers through an event. Reading Serializables sends a callback through Eventer,
 * and every serializer passed to that callback is appended to a new list.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.Event;

namespace PrimeFramework.Semantic
{
	/// <summary>
	///     保存対象のクラスにシリアライザーを登録する。
	///     保存対象のクラスは必ずこれを継承する必要がある。
	///     アクションに渡されたシリアライザーを使ってセーブ、ロードを記述する。
	/// </summary>
	public interface ISaver
	{
		List<ISerializer> Serializables { get; }

		/// <summary>
		///     シリアライザーを登録する。このインターフェイスを継承したクラス側でこのメソッドを使う。
		/// </summary>
		IObservable<System.Action<ISerializer>> AddSerializableAsObsavable();
	}
	
	public class Saver : ISaver
	{
		public Eventer<Action<ISerializer>> Eventer = new Eventer<Action<ISerializer>>();
		
		public List<ISerializer> Serializables
		{
			get
			{
				// A fresh list is built on every get, so each read reflects whoever answers the
				// callback at that moment.
				var serializables = new List<ISerializer>();
				Eventer.Observer().OnNext(serializable =>
				{
					serializables.Add(serializable);
				});
				return serializables;
			}
		}

		public IObservable<Action<ISerializer>> AddSerializableAsObsavable()
		{
			return Eventer.OnEventAsObservable;
		}
	}
}
