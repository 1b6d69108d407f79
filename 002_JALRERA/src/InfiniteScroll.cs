/*
 * Recycles a fixed pool of copies of ItemPrototype inside a ScrollRect's content so that a list
 * can be scrolled without end. Start clones the prototype InstantateItemCount times, places the
 * copies one ItemScale apart along the scroll axis, and reports each one and then the finished
 * setup to every IInfiniteScrollSetup component on the same GameObject. Each Update compares the
 * content's anchored position with DiffPreFramePosition and moves items between the two ends of
 * ItemList, keeping CurrentItemNo and DiffPreFramePosition in step with every move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class InfiniteScroll : UIBehaviour
{
    [HeaderAttribute("Infinite Scroll Contents")]
    // プレハブ
    [SerializeField] protected RectTransform ItemPrototype = null;

    [SerializeField] Direction _direction = Direction.Vertical;

    // スクロールが1フレーム前にいくつ分移動したか
    protected float DiffPreFramePosition = 0.0f;

    // 現在のアイテム番号
    protected int CurrentItemNo;

    // テンプレートのサイズ
    protected float ItemHeight;

    [SerializeField] ScrollRect _scrollRect;
    public int InstantateItemCount { get { return _instantateItemCount; } set { _instantateItemCount = value; } }

    [SerializeField]
    RectTransform _rectTransform;

    [SerializeField, Range(0, 30)]
    int _instantateItemCount = 9;

    public bool IsDirectionVertical { get { return (_direction == Direction.Vertical); } }

    /// <summary>
    /// 生成されたアイテム
    /// </summary>
    [NonSerialized]
    public LinkedList<RectTransform> ItemList = new LinkedList<RectTransform>();

    float _itemScale = -1;

    /// <summary>
    /// Falls back to a parent lookup on every read, because the result is never stored in
    /// _scrollRect.
    /// </summary>
    protected ScrollRect ScrollRect { get { return _scrollRect ?? GetComponentInParent<ScrollRect>(); } }

    protected RectTransform RectTransform { get { return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>()); } }

    /// <summary>
    /// Both axes are mapped so that scrolling toward later items makes this value more negative: y
    /// is negated for vertical lists, while x is used as it is.
    /// </summary>
    protected float AnchoredPosition { get { return (IsDirectionVertical) ? -RectTransform.anchoredPosition.y : RectTransform.anchoredPosition.x; } }

    /// <summary>
    /// Size of one item along the scroll axis, which is the spacing used by every placement in
    /// Start and Update.
    /// </summary>
    public float ItemScale
    {
        get
        {
            // -1 marks "not yet read"; the size is taken once from the prototype's sizeDelta, and
            // stays -1 while no prototype is set.
            if (ItemPrototype != null && _itemScale == -1)
            {
                _itemScale = (IsDirectionVertical) ? ItemPrototype.sizeDelta.y : ItemPrototype.sizeDelta.x;
            }

            return _itemScale;
        }
    }

    protected override void Start()
    {
        // Collected before any item exists so that each new item can be reported as it is made.
        var setup = GetComponents<MonoBehaviour>().OfType<IInfiniteScrollSetup>().ToList();

        _scrollRect.horizontal = !IsDirectionVertical;
        _scrollRect.vertical = IsDirectionVertical;
        // _scrollRect is used directly here rather than through the ScrollRect property, so the
        // serialized field must be assigned.
        _scrollRect.content = RectTransform;

        ItemPrototype.gameObject.SetActive(false);
        ItemHeight = ItemPrototype.rect.height;
        for (int i = 0; i < InstantateItemCount; i++)
        {
            var item = Instantiate(ItemPrototype);
            item.SetParent(transform, false);
            item.name = i.ToString();
            // With ItemScale 100 and i = 3, a vertical list puts the item at (0, -300) and a
            // horizontal one at (300, 0).
            item.anchoredPosition =  IsDirectionVertical ? new Vector2(0, -ItemScale * i) : new Vector2(ItemScale * i, 0);
            ItemList.AddLast(item);

            item.gameObject.SetActive(true);

            foreach (var s in setup)
            {
                s.OnUpdateItem(i, item.gameObject);
            }
        }

        foreach (var s in setup)
        {
            s.OnPostSetupItems();
        }
    }

    [System.Serializable]
    public class OnItemPositionChange : UnityEvent<int,GameObject>
    { }

    protected virtual void Update()
    {
        // With ItemScale 100, a difference of 0 and a position of -250, this runs once: the
        // difference becomes -100, the first item moves to 100 * 9 + 0 = 900 with 9 items, and
        // CurrentItemNo becomes 1, after which -150 no longer passes the test.
        while (AnchoredPosition - DiffPreFramePosition < -ItemScale * 2)
        {
            // 無限スクロールトリガー
            DiffPreFramePosition -= ItemScale;

            var item = ItemList.First.Value;
            // 先頭を末尾に移動
            ItemList.RemoveFirst();
            ItemList.AddLast(item);
            // 末尾に移動したアイテムの位置を再設定
            float itemPosition = ItemScale * InstantateItemCount + ItemScale * CurrentItemNo;
            item.anchoredPosition = (IsDirectionVertical) ? new Vector2(0, -itemPosition) : new Vector2(itemPosition, 0);

            CurrentItemNo++;
        }

        // CurrentItemNo is decremented before the position is computed, because the moved item
        // becomes the new first one. With ItemScale 100, a difference of 0 and a position of 0,
        // this runs once, leaving the difference at 100 and CurrentItemNo at -1. Its threshold
        // sits one item above the forward loop's, so no item is moved back in the same frame.
        while (AnchoredPosition - DiffPreFramePosition + ItemScale > 0)
        {
            // 無限スクロールトリガー
            DiffPreFramePosition += ItemScale;

            var item = ItemList.Last.Value;
            // 末尾を先頭に移動
            ItemList.RemoveLast();
            ItemList.AddFirst(item);
            CurrentItemNo--;
            // 先頭に移動したアイテムの位置を再設定
            float itemPosition = ItemScale * CurrentItemNo;
            item.anchoredPosition = (IsDirectionVertical) ? new Vector2(0, -itemPosition) : new Vector2(itemPosition, 0);
        }
    }

    /// <summary>
    /// Chooses which axis the ScrollRect scrolls on and on which axis items are laid out.
    /// </summary>
    public enum Direction
    {
        Vertical,
        Horizontal,
    }
}
