/*
 * Runs a loading coroutine and reports it through three streams: begin before the coroutine
 * starts, progress values pushed by the coroutine, and end when it completes.
 */
using System;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Statement.Load
{
	public sealed class LoadProcess : ILoad, IReadOnlyLoad
	{
		private IDisposable _loadingProcessDisposable;
		
		private readonly Subject<Unit> _beginLoadSubject = new Subject<Unit>();
		private readonly Subject<float> _loadingSubject = new Subject<float>();
		private readonly Subject<Unit> _endSubject = new Subject<Unit>();

		public IObservable<Unit> OnBeginLoadAsObservable
		{
			get { return _beginLoadSubject; }
		}

		public IObservable<float> OnLoadingAsObservable
		{
			get { return _loadingSubject; }
		}
		
		public IObservable<Unit> OnEndAsObservable
		{
			get { return _endSubject; }
		}

		public void StartLoading(ILoadCoroutine loadCoroutine)
		{
			_beginLoadSubject.OnNext(Unit.Default);
			
			// Only the latest subscription is kept, so StopLoading stops only the most recent
			// load, and a stopped load never emits end.
			_loadingProcessDisposable = Observable.FromCoroutine(() =>
				loadCoroutine.Process(_loadingSubject)).Subscribe(unit =>
			{
				_endSubject.OnNext(unit);
			});
		}
		
		public void StopLoading()
		{
			if (_loadingProcessDisposable == null)
			{
				return;
			}
			_loadingProcessDisposable.Dispose();
		}
	}
}
