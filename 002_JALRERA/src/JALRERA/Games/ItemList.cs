/*
 * Item shop screen: it localizes the title, logs the screen view, offers a button into the item
 * box, and fills the scroll area with one ItemListRow per shop item.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class ItemList : BaseListContents<ItemList>
    {
        #region Base

        [SerializeField]
        private       Button             _btnItemBoxList;
        [SerializeField]
        private       TextMeshProUGUI    _txtTitle;

        #endregion

        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("ItemShop");
            AnalyticsManager.ContentScreen("アイテムショップ", "ItemList");

            //  アイテムボックスボタンを表示
            _btnItemBoxList.gameObject.SetActive(true);
            _btnItemBoxList.OnClickAsObservable().Subscribe(_ =>
            {
                AnalyticsManager.SelectContent("ボタン", "アイテムボックス");
                SoundManager.PlaySE("OK");
                TweenBaseObject<ItemBoxList>.ShowContentsAsObservable().Subscribe(itemBox =>
                {
                    // Opens the item box with its close button enabled and in Items mode. Closing
                    // it logs the shop screen view again, since the shop is showing once more.
                    itemBox.CloseButtonEnable.SetValueAndForceNotify(true);
                    itemBox.ListTypeProperty.SetValueAndForceNotify(ItemBoxList.ListType.Items);
                    itemBox.OnCloseComplete += () =>
                    {
                        AnalyticsManager.ContentScreen("アイテムショップ", "ItemList");
                    };
                });
            });
            // Clears any rows left in the content parent, so the list holds only the rows added
            // below.
            _rectContentsParent.RemoveChildrens();

            // Rows are created one after another through Concat, so they are added in the sorted
            // order whenever their creations complete.
            Items.FindAllWithSortedShopEnables().ToObservable().Select(ItemListRow.CreateAsObservable).Concat().Subscribe(row =>
            {
                SetScrollContents(row);
            });
        }
    }
}
