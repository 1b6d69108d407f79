/*
 * Base class for a UI page created by Ui. It is initialized once with a key and an item, and it
 * can close, suspend and resume, announcing each through an Eventer. Subclasses set up the page in
 * InitializeEvent and may replace how destruction and suspension happen.
 */
using System;
using PrimeFramework.Event;
using UniRx;
using UnityEngine;

namespace PrimeFramework.URP
{
	/// <summary>
	/// UIの管理用クラス
	/// DSL狙いの書き方で行こう!! 
	/// </summary>
	public abstract class UiPage<T> : MonoBehaviour, IUiPage, ICommonUiPageBehavior
	{
		public string Key { get; private set; }
		
		protected T Item { get; private set; }

		private bool _isCreated;

		private readonly Eventer<Unit> _close = new Eventer<Unit>();
		private readonly Eventer<Unit> _suspend = new Eventer<Unit>();
		private readonly Eventer<Unit> _resume = new Eventer<Unit>();
		
		/// <summary>
		/// UIの初期化をcreateが呼ばれてから行ってください。
		/// </summary>
		protected abstract void InitializeEvent(string key, T item);
		
		protected UiPage()
		{
			
		}
	
		public IEventerReader<Unit> Closed
		{
			get { return _close; }
		}
		public IEventerReader<Unit> Suspended
		{
			get { return _suspend; }
		}
		public IEventerReader<Unit> Resumed
		{
			get { return _resume; }
		}
		
		public void OnceInitialize(string key, T item, Action<UiPage<T>> initializedAction)
		{
			// A second call logs an error and returns without touching Key, Item or the callback.
			if (_isCreated)
			{
				Debug.LogError("不正な呼び出し");
				return;
			}
			
			_isCreated = true;
			Key = key;
			Item = item;
			// InitializeEvent runs before the callback, so the callback sees a page that is
			// already set up.
			InitializeEvent(key, item);
			initializedAction(this);
		}

		public void ForceQuit()
		{
			// Unlike Close, destroys the page without raising Closed.
			DestroyAction();
		}
		
		protected void Close()
		{
			_close.Observer().OnNext(Unit.Default);
			DestroyAction();
		}

		public void Suspend()
		{
			// Suspended listeners run while the page is still active, and Resumed listeners run
			// after it is active again.
			_suspend.Observer().OnNext(Unit.Default);
			SuspendAction(true);
		}

		public void Resume()
		{
			SuspendAction(false);
			_resume.Observer().OnNext(Unit.Default);
		}

		/// <summary>
		/// UIが閉じる時の挙動
		/// </summary>
		protected virtual void DestroyAction()
		{
			Destroy(gameObject);
		}
		
		/// <summary>
		/// UIが中断した時の挙動
		/// </summary>
		/// <param name="isSuspend"></param>
		protected virtual void SuspendAction(bool isSuspend)
		{
			gameObject.SetActive(!isSuspend);
		}
	}
}
