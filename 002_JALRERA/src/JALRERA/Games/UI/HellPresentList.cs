/*
 * Lists the talk items the player holds as present or avatar rows, with tabs that publish a
 * ShopList.ShopType. An empty frame appears when nothing is held. Rows receive this list's
 * SelectedPresentProperty or SelectedAvatarProperty, and the list dismisses itself as soon as
 * either gets a non-null value. Each tab is disabled while it is on, so only a different tab can
 * be clicked.
 */
using UniRx;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using JALRERA.UI;
using JALRERA.Utility;
using JALRERA.Manager;
using UnityEngine.UI;
using TMPro;

namespace JALRERA.Games.UI
{
    public class HellPresentList : JALRERA.UI.BaseListContents<HellPresentList>
    {
        [Header("Contents")]
        [SerializeField] TextMeshProUGUI _txtTitle;

        [SerializeField] ToggleGroup _toggleGroup;
        [SerializeField] List<Toggle> _toggleTabs;

        [SerializeField] TextMeshProUGUI _txtEmpty;
        [SerializeField] GameObject _emptyFrame;

        public ReactiveProperty<PresentsRow> SelectedPresentProperty = new ReactiveProperty<PresentsRow>();
        public ReactiveProperty<AvatarsRow> SelectedAvatarProperty = new ReactiveProperty<AvatarsRow>();

        public ReactiveProperty<ShopList.ShopType> ShopListType = new ReactiveProperty<ShopList.ShopType>();


        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("Present");
            _txtEmpty.SetTextKey("EmptyHellPresent");

            _toggleTabs
                .ForEach(toggle =>
                {
                    // The active tab cannot be pressed again, and Skip(1) ignores the value
                    // emitted on subscribe.
                    toggle.interactable = !toggle.isOn;
                    toggle
                        .OnValueChangedAsObservable()
                        .Skip(1)
                        .Subscribe(isOn =>
                        {
                            toggle.interactable = !isOn;
                            if (isOn)
                            {
                                SoundManager.PlaySE("OK", 0);
                                // The tab's position becomes the enum value, so the tab order must
                                // follow the ShopType order; the first tab gives value 0.
                                ShopListType.SetValueAndForceNotify((ShopList.ShopType)_toggleTabs.IndexOf(toggle));
                            }
                        });
                });

            CloseButtonEnable.SetValueAndForceNotify(true);

            // Both properties start out holding null, so the filters keep the list open until a
            // row delivers a choice.
            SelectedPresentProperty
                .Where(present => present != null)
                .Subscribe(present =>
                {
                    Dismiss();
                });

            SelectedAvatarProperty
                .Where(avatar => avatar != null)
                .Subscribe(avatar =>
                {
                    Dismiss();
                });

            // 既存のコンテンツを削除
            _rectContentsParent.RemoveChildrens();
            var talkItems = Items.GetTalkItemLists();
            // Emptiness is judged from the list length, so a list holding only zero-count entries
            // hides the empty frame while creating no rows.
            _emptyFrame.SetActive(talkItems == null || talkItems.Count <= 0);
            talkItems
                .ToObservable()
                .SelectMany(row =>
                {
                    // Entries with no count, and categories other than presents and avatars, yield
                    // an empty stream and so add no row.
                    if (row.Count > 0)
                    {
                        switch ((ItemCategoryType)row.CategoryID)
                        {
                            case ItemCategoryType.Presents:
                                var presentRow = Presents.FindMaster(row.ItemID);
                                return HellPresentListRow.CreateAsObservable(presentRow)
                                    .Do(listRow =>
                                    {
                                        // Each row gets the output property for its kind, so a
                                        // value the row writes reaches the Dismiss filters above.
                                        listRow.SelectedPresentProperty = SelectedPresentProperty;
                                    });

                            case ItemCategoryType.Avatars:
                                var avatarRow = Avatars.FindMaster(row.ItemID);
                                return HellPresentListRow.CreateAsObservable(avatarRow)
                                    .Do(listRow =>
                                    {
                                        listRow.SelectedAvatarProperty = SelectedAvatarProperty;
                                    });
                        }
                    }
                    return Observable.Empty<HellPresentListRow>();
                })
                .Do(row =>
                {
                    this.SetScrollContents(row, null);
                })
                .Subscribe();
        }
    }
}
