/*
 * Drives a two-tab shop screen that lists either presents or avatars for sale. The toggles, the
 * ShopListType property and finished purchases all lead into one subscription, which clears the
 * scroll contents and rebuilds them from the selected tab's table. In that rebuild, the
 * shop-enabled rows are sorted by price and each becomes a ShopListRow, created one after another.
 * Each row's purchase callback feeds back into ShopListType, so a purchase redraws the current
 * tab. A separate button opens the item box filtered to the tab in view. Everything is wired in
 * Start, after the base class's own Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games {
    /// <summary>
    /// Shop screen built on BaseListContents, whose _rectContentsParent holds the rows and whose
    /// SetScrollContents places each one.
    /// </summary>
    public class ShopList : BaseListContents<ShopList> {
        /// <summary>
        /// The values double as indexes into _toggleBanners, so Present must stay first and Avatar
        /// second to match the toggle order.
        /// </summary>
        public enum ShopType {
            Present,
            Avatar
        }

        /// <summary>
        /// Pairs a character row with a tab type.
        /// </summary>
        public struct ShopListData {
            public CharactersRow CharactersRow;
            public ShopType ShopType;
        }

        [Header("Shop Contents")]
        [SerializeField]
        private Image _imgBanner;

        [SerializeField]
        private Button _btnBanner;

        [SerializeField]
        private List<Toggle> _toggleBanners;
        [SerializeField]
        private Button _btnShopItemList;
        /// <summary>
        /// Selected tab; its subscriber in Start rebuilds the whole list whenever it notifies.
        /// </summary>
        public ReactiveProperty<ShopType>   ShopListType   = new ReactiveProperty<ShopType>();
        public ReactiveProperty<CharactersRow> CharactersRow = new ReactiveProperty<CharactersRow>();

        [SerializeField]
        private TextMeshProUGUI _txtTitle;

        /// <summary>
        /// Maps a shop tab to the item box list that shows the same kind of goods. Any other value,
        /// such as an out-of-range toggle index cast to ShopType, throws.
        /// </summary>
        private static ItemBoxList.ListType ItemBoxListType(ShopType type) {
            switch (type) {
                case ShopType.Present: return ItemBoxList.ListType.Presents;
                case ShopType.Avatar:  return ItemBoxList.ListType.Avatars;
                default:               throw new ArgumentOutOfRangeException();
            }
        }

        protected override void Start() {
            base.Start();
            _txtTitle.SetTextKey("Shop");
            AnalyticsManager.ContentScreen("プレゼントショップ", "ShopList");
            // Opens the item box over the shop, with its close button on and its list set to the
            // tab now selected.
            _btnShopItemList.OnClickAsObservable().Subscribe(_ => {
                                                                 AnalyticsManager.SelectContent("ボタン",
                                                                                                "アイテムボックス");
                                                                 SoundManager.PlaySE("OK");
                                                                 ItemBoxList.ShowContentsAsObservable().Subscribe(itemBox => {
                                                                                                          // The force-notify setters make the item box react
                                                                                                          // even when a value already equals what it is set
                                                                                                          // to.
                                                                                                          itemBox.CloseButtonEnable
                                                                                                                 .SetValueAndForceNotify(true);
                                                                                                          itemBox.ListTypeProperty
                                                                                                                 .SetValueAndForceNotify(ItemBoxListType(ShopListType.Value));
                                                                                                          // When the item box closes, the shop screen view is
                                                                                                          // logged again, with the same names Start logs.
                                                                                                          itemBox.OnCloseComplete +=
                                                                                                              () => { 
                                                                                                              AnalyticsManager
                                                                                                                 .ContentScreen("プレゼントショップ",
                                                                                                                                "ShopList");
                                                                                                          };
                                                                                                      });
                                                             });
            // A toggle that is on cannot be clicked, so the current tab cannot be chosen again.
            // Turning another toggle on makes it the selected tab.
            _toggleBanners.ForEach(toggle => {
                                       toggle.interactable = !toggle.isOn;
                                       // Changes are ignored while the screen is not shown, so
                                       // toggle state set during setup does not change the tab or
                                       // play sounds.
                                       toggle.OnValueChangedAsObservable()
                                             .Where(_ => IsShown)
                                             .Subscribe(isOn => {
                                                            toggle.interactable = !isOn;
                                                            if (!isOn) {
                                                                // The trigger reset returns a toggle that has just
                                                                // been turned off to its normal look instead of
                                                                // leaving it highlighted.
                                                                toggle.animator.ResetTrigger("Highlighted");
                                                                toggle.animator.SetTrigger("Normal");
                                                            } else {
                                                                SoundManager.PlaySE("OK");
                                                                // The toggle's position in _toggleBanners becomes
                                                                // the tab type, e.g. the second toggle gives index
                                                                // 1, which is Avatar.
                                                                ShopListType.SetValueAndForceNotify((ShopType) _toggleBanners.IndexOf(toggle));
                                                            }
                                                        });
                                   });

            // UniRx's ReactiveProperty sends its current value on subscribe, so this also builds
            // the Present tab once at Start.
            ShopListType.Subscribe(type => {
                                       var present = type == ShopType.Present;
                                       AnalyticsManager
                                          .SelectContent("タブ", present ? "プレゼント" : "アバター");
                                       // Old rows are removed first so a rebuild never stacks a
                                       // second copy of the list.
                                       _rectContentsParent.RemoveChildrens();
                                       // Sets the matching toggle on for cases where the tab came
                                       // from code, not a click. Unity's Toggle raises its event
                                       // only when the value actually changes.
                                       _toggleBanners[(int) type].isOn = true;
                                       // Sorts by Dia, then by Money when Dia is equal, so a Dia
                                       // of 100 comes before 200, and two items at 100 Dia go by
                                       // Money. Each tab builds its own table's rows.
                                       var presents = present ? Presents.FindAllWithShopEnable() : new List<PresentsRow>();
                                       presents.Sort((row1, row2) => {
                                                         var value = row1.Dia.CompareTo(row2.Dia);
                                                         return value == 0
                                                                    ? row1.Money.CompareTo(row2.Money)
                                                                    : value;
                                                     });
                                       // Concat waits for each row's creation to finish before
                                       // starting the next, so rows land in the scroll view in
                                       // sorted order.
                                       presents.ToObservable()
                                               .Select(ShopListRow.CreateAsObservable)
                                               .Concat()
                                               .Subscribe(row => {
                                                              SetScrollContents(row);
                                                              // The callback is assigned after the row is created.
                                                              // ShopListRow only reads it when its detail popup
                                                              // opens, so the late assignment still takes effect.
                                                              row.OnPurchaseCompletion = () => {
                                                                                             ShopListType
                                                                                                .CurrentForceNotify();
                                                                                         };
                                                          });
                                       // Mirrors the presents path for the Avatar tab. On the
                                       // Present tab this list is empty, so no avatar rows are
                                       // made.
                                       var avatars = present ? new List<AvatarsRow>() : Avatars.FindAllWithShopEnable();
                                       avatars.Sort((row1, row2) => {
                                                        var value = row1.Dia.CompareTo(row2.Dia);
                                                        return value == 0
                                                                   ? row1.Money.CompareTo(row2.Money)
                                                                   : value;
                                                    });
                                       avatars.ToObservable()
                                              .Select(ShopListRow.CreateAvatarAsObservable)
                                              .Concat()
                                              .Subscribe(row => {
                                                             // A completed avatar purchase calls back here, and
                                                             // the list is rebuilt so the sold-out state updates.
                                                             SetScrollContents(row);
                                                             row.OnPurchaseCompletion = () => {
                                                                                            ShopListType
                                                                                               .CurrentForceNotify();
                                                                                        };
                                                         });
                                   })
                          .AddTo(this);
        }
    }
}
