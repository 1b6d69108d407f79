/*
 * Base for a list item. CreateAsObservable loads a prefab named after the type parameter,
 * instantiates it and returns its component. The item raises selectedObserver when a scroll click
 * hits its target. Awake must run before SetParent or OnClicked, because it caches the
 * RectTransform and creates the subject that OnDestroy disposes. Clicks arrive through OnClicked,
 * which is added to a ScrollRectExEvent either by SetScrollEvent or by BaseListContents.
 */
namespace JALRERA.UI
{
	using System;
	using System.Linq;
	using UniRx;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	// コンテンツのリストの一つになるガワ
	public class ContentChildren<Type> : MonoBehaviour
	{
		static public void Create(Action<Type> loadComplete)
		{
			CreateAsObservable().Subscribe(loadComplete);
		}

		static public IObservable<Type> CreateAsObservable()
		{
			// The prefab is looked up in the "prefabs" group by the class name of the type
			// argument; for example, DebugButton loads a prefab named "DebugButton".
			return JALRERA.Manager.AssetsManager.LoadingAsObservable<GameObject>("prefabs", typeof(Type).Name, false)
			.Select(prefab => Instantiate(prefab).GetComponent<Type>());
		}

		protected Subject<Unit> selectedObserver;

		protected RectTransform rectTransform;

		protected GameObject targetObject;

		protected virtual void Awake()
		{
			rectTransform	= GetComponent<RectTransform>();
			selectedObserver	= new Subject<Unit>();
		}

		protected virtual void OnDestroy()
		{
			if (selectedObserver != null)
				selectedObserver.Dispose();

			selectedObserver = null;
		}

		/// <summary>
		/// 親オブジェクトの設定
		/// </summary>
		/// <param name="parent"></param>
		public void SetParent(Transform parent)
		{
			// Scale, position and size are reset after reparenting so the item fits the new
			// parent. With a zero sizeDelta the rect spans exactly its anchors.
			rectTransform.SetParent(parent);
			rectTransform.localScale = Vector3.one;
			rectTransform.localPosition = Vector3.zero;
			rectTransform.sizeDelta = Vector2.zero;
		}

		/// <summary>
		/// 子オブジェクト全てに対してEnableを設定
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="isEnable">有効にするか</param>
		protected void EnableSetChildrens<T>(bool isEnable) where T : MonoBehaviour
		{
			// ToList copies the found components first, then the flag is applied to each one,
			// including components on this GameObject itself.
			GetComponentsInChildren<T>().ToList().ForEach(component => component.enabled = isEnable);
		}

		/// <summary>
		/// 子オブジェクト全てに対してInteractableを設定
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="interactable">操作可能にするか</param>
		protected void InteractableSetChilderens<T>(bool interactable) where T : Selectable
		{
			GetComponentsInChildren<T>().ToList().ForEach(selectable => selectable.interactable = interactable);
		}

		/// <summary>
		/// クリックされた時のイベント
		/// </summary>
		/// <param name="targetButton">押されたボタン</param>
		public void OnClicked(GameObject targetButton)
		{
			// When targetObject is set, only a click on that sub-object raises the selection.
			// Otherwise only a click on the item's own GameObject does.
			if (targetObject != null)
			{
				//TargetButtonとtargetButtonが同じだったらイベントを発行
				if (targetObject.Equals(targetButton))
					selectedObserver.OnNext(Unit.Default);
			}
			else
			{
				if (gameObject.Equals(targetButton))
				{
					//TargetButtonとtargetButtonが同じだったらイベントを発行
					selectedObserver.OnNext(Unit.Default);
				}
			}
		}

		public void SetScrollEvent(ScrollRectExEvent exEvent)
		{
			exEvent.AddListener(OnClicked);
		}
	}
}
