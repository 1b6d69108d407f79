/*
 * Holds a boolean condition as a reactive property that can either be set once or kept in sync
 * with other boolean streams. WhenCustom combines the latest values of its sources and stores the
 * result of func. The helper methods supply all-true and all-false reductions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Statement.Conditional
{
	[Serializable]
	public class Conditional : IDisposable
	{
		[SerializeField]
		private BoolReactiveProperty _condition = new BoolReactiveProperty();
		private IDisposable _disposable;
		
		public Conditional()
		{
			
		}

		public Conditional(Action<Conditional> action)
		{
			action(this);
		}
		
		public IReadOnlyReactiveProperty<bool> AsObservable
		{
			get { return _condition; }
		}

		/// <summary>
		/// Keeps only the last subscription; calling it again disposes the old one first.
		/// </summary>
		public virtual void WhenCustom(List<IObservable<bool>> list, Func<IList<bool>, bool> func)
		{
			if (_disposable != null)
			{
				_disposable.Dispose();
			}
			// CombineLatest emits only after every source has emitted at least once. For example,
			// sources whose latest values are true and false give false under
			// WhenEverythingIsTrue.
			_disposable = list.CombineLatest().Select(func).Subscribe(b =>
			{
				_condition.Value = b;
			});
		}
		
		public void WhenBool(Func<bool> func)
		{
			_condition.Value = func();
		}

		public void WhenEverythingIsTrue(List<IObservable<bool>> list)
		{
			WhenCustom(list, bools => bools.All(b => b));
		}

		public void WhenEverythingIsFalse(List<IObservable<bool>> list)
		{
			WhenCustom(list, bools => bools.All(b => !b));
		}
		
		public bool State
		{
			get { return _condition.Value; }
		}

		public void Dispose()
		{
			if (_disposable != null)
			{
				_disposable.Dispose();
			}
			if (_condition != null)
			{
				_condition.Dispose();
			}
		}
	}
}
