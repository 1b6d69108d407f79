/*
 * Turns a drag on a ScrollRect that starts and ends on the same object into a click, and sends it
 * to every registered list item. While no drag is in progress, it keeps the list pinned to the
 * top. Start wires drag, value-changed and per-frame observables that all read or write the shared
 * _scrollState. SetScrollContents registers a child's OnClicked on the shared click event and
 * parents the child under the content area.
 */
namespace JALRERA.UI
{
	using System;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;

	public class BaseListContents<T> : TweenBaseObject<T> where T : TweenBaseObject<T>
	{
		[Header("BaseListContents")]
		[SerializeField] protected ScrollRect _scrollRect;
		[SerializeField] protected RectTransform _rectContentsParent;

		/// <summary>
		/// Object under the pointer when the drag began; it is compared with the object under the
		/// pointer when the drag ends to decide whether the gesture counts as a click.
		/// </summary>
		private GameObject _raycastTarget = null;

		private ScrollState _scrollState;

		private readonly ScrollRectExEvent _onScrollClick = new ScrollRectExEvent();

		public BoolReactiveProperty CloseButtonEnable = new BoolReactiveProperty(false);

		public bool IsContentsDisplayed { get; protected set; }

		protected override void Start()
		{
			base.Start();

			if (_btnClose != null)
				CloseButtonEnable.Subscribe(isOn => _btnClose.gameObject.SetActive(isOn));

			if (_scrollRect != null)
			{
				_scrollState = ScrollState.Wait;

				_scrollRect.OnBeginDragAsObservable().Subscribe(eventData => 
				{
					_scrollState = ScrollState.BeginDrag;
					_raycastTarget = eventData.pointerCurrentRaycast.gameObject;
				})
				.AddTo(this);

				_scrollRect.OnEndDragAsObservable().Subscribe(eventData =>
				{
					_scrollState = ScrollState.EndDrag;
					GameObject target = eventData.pointerCurrentRaycast.gameObject;
					if (target != null && _raycastTarget.Equals(target))
					{
						_onScrollClick.Invoke(_raycastTarget);
					}
					_raycastTarget = null;
				})
				.AddTo(this);

				_scrollRect.OnValueChangedAsObservable()
				.Subscribe(_ =>
				{
					// In the Wait state any scroll movement snaps back to the top (1 is the top in
					// normalized vertical position), so the list moves only during a drag and
					// until it settles.
					if (_scrollState == ScrollState.Wait)
					{
						_scrollRect.verticalNormalizedPosition = 1.0f;
					}
				})
				.AddTo(this);

				// Polls the state every frame; DistinctUntilChanged lets the switch run only on a
				// frame where the state differs from the previous frame.
				_scrollRect.gameObject.UpdateAsObservable()
				.Select(_ => _scrollState)
				.DistinctUntilChanged()
				.Subscribe(state =>
				{
					switch (state)
					{
					case ScrollState.Wait:
						// 静止
						break;

					case ScrollState.BeginDrag:
						break;

					case ScrollState.Drag:
						break;

					case ScrollState.EndDrag:
						// Returns to Wait once the inertia has stopped, which turns the
						// snap-to-top rule back on.
						if (_scrollRect.velocity.Equals(Vector2.zero))
						{
							_scrollState = ScrollState.Wait;
						}
						break;
					}
				})
				.AddTo(this);
			}
		}

		protected void SetScrollContents<TC>(TC child, Transform parent = null) where TC : ContentChildren<TC>
		{
			// Every child receives every click, and each child's OnClicked filters by its own
			// target.
			_onScrollClick.AddListener(child.OnClicked);

			if (parent != null)
				child.SetParent(parent);
			else
				child.SetParent(_rectContentsParent);
		}
	}
}
