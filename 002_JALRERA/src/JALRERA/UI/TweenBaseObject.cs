namespace JALRERA.UI
{
	using System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;
	using JALRERA.Manager;

	/// <summary>
	/// A panel made from "prefabs"/&lt;TypeName&gt; that tweens its _animationContents in on Show
	/// and out on Close, then removes itself. The tweens call ShowComplete and CloseComplete by
	/// name.
	/// </summary>
	public abstract class TweenBaseObject<T> : ContentChildren<T> where T : TweenBaseObject<T>
	{
		[Header("TweenBaseObject")]
		[SerializeField] protected Button _btnClose;
		[SerializeField] protected GameObject _animationContents;

		private readonly Subject<TweenAnimationState> _onShowSubject = new Subject<TweenAnimationState>();
		private readonly Subject<TweenAnimationState> _onCloseSubject = new Subject<TweenAnimationState>();

		private bool _isClosing;

		/// <summary>
		/// Called when the close animation starts.
		/// </summary>
		public Action OnCloseStart;

		/// <summary>
		/// Called when the close animation has ended, just before the panel is removed.
		/// </summary>
		public Action OnCloseComplete;

		/// <summary>
		/// True from the end of the show animation until Close.
		/// </summary>
		public bool IsShown { get; protected set; }

		/// <summary>
		/// Start on Show, Completed when the show animation ends; completes once the panel is closed.
		/// </summary>
		public IObservable<TweenAnimationState> OnShowObservable
		{
			get { return _onShowSubject; }
		}

		/// <summary>
		/// Start on Close, Completed when the close animation ends, then completes.
		/// </summary>
		public IObservable<TweenAnimationState> OnCloseObservable
		{
			get { return _onCloseSubject; }
		}

		/// <summary>
		/// Creates the panel, puts it under parent (the menu UI when null) and shows it. Emits the
		/// panel and completes when it has closed.
		/// </summary>
		/// <param name="parent">親オブジェクト</param>
		static public IObservable<T> ShowContentsAsObservable(Transform parent = null)
		{
			return CreateAsObservable()
				.Take(1)
				.SelectMany(contents =>
				{
					contents.SetParent(parent != null ? parent : UIManager.MenuUiRectTransform);
					contents.Show();

					return Observable.Return(contents)
						.Concat(contents.OnCloseObservable.IgnoreElements().Select(_ => contents));
				});
		}

		/// <summary>
		/// Shows the list on the menu UI, as ShowContentsAsObservable does with no parent.
		/// </summary>
		static public IObservable<T> ShowingContentsAsObservable()
		{
			return ShowContentsAsObservable();
		}

		protected virtual void Start()
		{
			if (_btnClose != null)
				_btnClose.OnClickAsObservable().Subscribe(_ => Close()).AddTo(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Removed without closing (its parent was cleared): the streams end here.
			_onShowSubject.OnCompleted();
			_onCloseSubject.OnCompleted();
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Show()
		{
			_isClosing = false;
			gameObject.SetActive(true);

			_onShowSubject.OnNext(TweenAnimationState.Start);
			ShowAnimation();
		}

		/// <summary>
		/// 閉じる: plays the close animation once; CloseComplete removes the panel.
		/// </summary>
		public void Close()
		{
			if (_isClosing)
				return;

			_isClosing = true;
			IsShown = false;

			if (OnCloseStart != null)
				OnCloseStart();

			_onCloseSubject.OnNext(TweenAnimationState.Start);
			CloseAnimation();
		}

		/// <summary>
		/// 閉じて削除
		/// </summary>
		public void Dismiss()
		{
			Close();
		}

		/// <summary>
		/// Scales the contents up from zero, then ShowComplete.
		/// </summary>
		protected virtual void ShowAnimation()
		{
			AnimationTarget.transform.localScale = Vector3.zero;
			iTween.ScaleTo(AnimationTarget, iTween.Hash(
				"scale", Vector3.one,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutBack,
				"oncomplete", "ShowComplete",
				"oncompletetarget", gameObject));
		}

		/// <summary>
		/// Scales the contents down to zero, then CloseComplete.
		/// </summary>
		protected virtual void CloseAnimation()
		{
			iTween.ScaleTo(AnimationTarget, iTween.Hash(
				"scale", Vector3.zero,
				"time", 0.4f,
				"easetype", iTween.EaseType.easeInQuint,
				"oncomplete", "CloseComplete",
				"oncompletetarget", gameObject));
		}

		/// <summary>
		/// Called by iTween ("oncomplete") when the show animation ends.
		/// </summary>
		public void ShowComplete()
		{
			IsShown = true;
			_onShowSubject.OnNext(TweenAnimationState.Completed);
		}

		/// <summary>
		/// Called by iTween ("oncomplete") when the close animation ends: reports it and removes the
		/// panel.
		/// </summary>
		public void CloseComplete()
		{
			if (OnCloseComplete != null)
				OnCloseComplete();

			_onCloseSubject.OnNext(TweenAnimationState.Completed);
			_onCloseSubject.OnCompleted();
			_onShowSubject.OnCompleted();

			Destroy(gameObject);
		}

		private GameObject AnimationTarget
		{
			get { return _animationContents != null ? _animationContents : gameObject; }
		}
	}
}
