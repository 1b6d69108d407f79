/*
 * Shows a confirmation panel for one shop item and carries out the purchase when Yes is pressed.
 * Assigning ItemsRow fills the panel through ContentsUpdate. It picks one of three layouts by item
 * id: the level-based money item, the movie-reward item, or an ordinary item priced in dia. On Yes
 * the panel dismisses itself and the same three-way split runs again. Money and ordinary items
 * check the balance, then either call the buy API and show a result dialog, or show the
 * credit-empty dialog followed by the credit list. The movie item checks playback, plays an ad and
 * shows the granted reward.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using static _SQ.Scripts.Api.Item;
using _SQ.Scripts.Api.Utility;
using PrimeFramework.Semantic;
using static _SQ.Scripts.Api.Reward;

namespace JALRERA.Games
{
    public class ItemShopDetail : TweenBaseObject<ItemShopDetail>
    {
        [Header("Shop Detail"), SerializeField] private TextMeshProUGUI _txtName;
        [SerializeField] private TextMeshProUGUI _txtDescription;

        [Header("Buy"), SerializeField] private GameObject _frameBuy;
        [SerializeField] private TextMeshProUGUI _txtBuyTitle;
        [SerializeField] private Image _imgBuyIcon;
        [SerializeField] private TextMeshProUGUI _txtBuyValue;

        [Header("Hold"), SerializeField] private GameObject _frameHold;
        [SerializeField] private TextMeshProUGUI _txtHoldTitle;
        [SerializeField] private Image _imgHoldIcon;
        [SerializeField] private TextMeshProUGUI _txtHoldValue;

        [Header("Credit"), SerializeField] private GameObject _frameCredit;
        [SerializeField] private TextMeshProUGUI _txtCreditTitle;
        [SerializeField] private TextMeshProUGUI _txtCreditValue;

        [Header("Buttons"), SerializeField] private Button _btnYes;
        [SerializeField] private TextMeshProUGUI _txtYes;

        /// <summary>
        /// The row that is shown and bought; it is set only through ItemsRow and is null until
        /// then, a case the Yes handler filters out.
        /// </summary>
        private ItemsRow _itemsRow;

        public ItemsRow ItemsRow
        {
            set
            {
                // The row is stored before ContentsUpdate reads it; ContentsUpdate dereferences
                // Status at once, so the assigned value must be non-null.
                _itemsRow = value;

                ContentsUpdate();
            }
        }

        protected override void Start()
        {
            base.Start();

            _txtBuyTitle.SetTextKey("BuyItemText");
            _txtHoldTitle.SetTextKey("HoldTitleText");
            _txtCreditTitle.SetTextKey("CreditTitleText");
            _txtYes.SetTextKey("Yes");
            // Start and ContentsUpdate both write the close button's label ("No" here, "Cancel"
            // for the movie item), so whichever runs last decides the text.
            _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = ("No").ReturnTextKey();
            //解析 Start
            AnalyticsManager.ContentScreen("アイテム購入確認", "ItemShopDetail");
            //解析 End

            _btnYes.OnClickAsObservable().Where(_ => _itemsRow != null).Subscribe(_ =>
            {
                //解析 Start
                AnalyticsManager.SelectContent("ボタン", "アイテム購入");
                //解析 End
                SoundManager.PlaySE("OK");
                // The panel is dismissed before the purchase flow starts; the rest of the handler
                // keeps reading the _itemsRow field.
                Dismiss();

                switch (_itemsRow.Status.GetItemId)
                {
                    case ItemID.Money:
                        // The price comes from the money item row for the current level; a false
                        // result from Purchase leads to the credit-empty path instead of the buy
                        // call.
                        var money = MoneyItems.FindWithCurrentLevel();
                        if (!money.Purchase())
                        {
                            //所持金不足
                            Observable.Concat(
                                Dialog.OpenAsObservable(Dialog.Style.CreditEmpty)
                                    .AsUnitObservable(),
                                CreditList.ShowContentsAsObservable()
                                    .Do(list =>
                                    {
                                        // Concat opens the credit list only after the credit-empty
                                        // dialog's observable completes; the list gets its close
                                        // button enabled, and closing it logs this screen to
                                        // analytics again.
                                        list.CloseButtonEnable.SetValueAndForceNotify(true);
                                        list.OnCloseComplete += () =>
                                        {
                                            //解析 Start
                                            AnalyticsManager.ContentScreen("アイテム購入確認", "ItemShopDetail");
                                            //解析 End
                                        };
                                    })
                                    .AsUnitObservable()).Subscribe();
                        }
                        else
                        {
                            //所持金が足りているならば購入
                            Observable.Concat(
                                    BuyItemDataAsObservable(_itemsRow.ID, BuyType.Dia).AsUnitObservable(),
                                    Dialog.OpenAsObservable(DialogStyle.OK, string.Empty)
                                        .Do(dialog =>
                                        {
                                            dialog.TitleText = ("ItemShop").ReturnTextKey();
                                            // The result text uses the level row's Money amount,
                                            // the same figure ContentsUpdate shows as the buy
                                            // value.
                                            dialog.DetailText = ("AddToItem").ReturnTextKeyFormatSecond(_itemsRow.Name, money.Money.Numbers());
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }

                        break;

                    //Diaで動画復活アイテム
                    case ItemID.MovieReward:
                        //動画再生判定
                        ObservableExtends.TimeCheatErrorDialogObservable(
                                ApiManager.AuthAsObservable.SelectMany(api => api.Reward.CheckPlayBackAsObservable(RewardTypeEnum.BuyItemMovePlayBack))
                            )
                            .DoOnCompleted(() =>
                            {
                                //動画再生
                                AdManager.ShowMovieAd(AdNetwork.Lottery, null, reward =>
                                {
                                    // The ad plays only after the playback check, wrapped by
                                    // TimeCheatErrorDialogObservable, completes. The callback's
                                    // flag says whether the reward was earned; only then is the
                                    // server asked to grant it, and otherwise the movie-error
                                    // dialog opens.
                                    if (reward)
                                    {
                                        //解析 Start
                                        AnalyticsManager.SelectContent("リワード広告", "ランダムアイテム");
                                        //解析 End
                                        //再生確認
                                        ApiManager.AuthAsObservable.SelectMany(api => api.Reward.PlayBackPresentAsObservable(RewardTypeEnum.BuyItemMovePlayBack))
                                            .DoOnCompleted(() =>
                                            {
                                                // 成功
                                                var rewardItem = Database.Instance.SaveData.UserRewardItemData;

                                                // The granted item is read from
                                                // SaveData.UserRewardItemData after the grant call
                                                // completes. It is then shown in the present-box
                                                // detail as a new present row built from its id,
                                                // category and value.
                                                PresentBoxDetail.ShowContentsAsObservable()
                                                    .Do(detail => detail.UserPresent.SetValueAndForceNotify(new UserPresentBoxRow(
                                                        rewardItem.ID,
                                                        rewardItem.ItemCategory,
                                                        rewardItem.Value
                                                    )))
                                                    .AsUnitObservable().Subscribe();
                                            }).Subscribe();
                                    }
                                    else
                                    {
                                        //失敗
                                        Dialog.OpenAsObservable(Dialog.Style.RewardMovieError).Subscribe();
                                    }
                                });
                            }).Subscribe();

                        break;

                    // Every other item is paid in dia, and UseDiaCheck on the row's Dia price
                    // decides between buying and the credit-empty path.
                    default:
                        //ダイヤ購入
                        if (Database.Instance.SaveData.UseDiaCheck(_itemsRow.Dia))
                        {
                            // The buy call and the result dialog run in sequence. When both
                            // complete, any ItemDetail in the scene is forced to re-notify its row
                            // so its display refreshes after the purchase.
                            BuyItemDataAsObservable(_itemsRow.ID, BuyType.Dia).AsUnitObservable()
                                .Concat(Dialog.OpenAsObservable(DialogStyle.OK, string.Empty)
                                    .Do(dialog =>
                                    {
                                        dialog.TitleText = ("ItemShop").ReturnTextKey();
                                        dialog.DetailText = ("BuyItemDetail").ReturnTextKeyFormatSecond(_itemsRow.Name, _itemsRow.Value.Numbers());
                                    }).AsUnitObservable())
                                .DoOnCompleted(() =>
                                {
                                    var itemDetail = UnityEngine.Object.FindObjectOfType<ItemDetail>();
                                    // FindObjectOfType gives null when no ItemDetail is active in
                                    // the scene; in that case nothing is refreshed.
                                    if (itemDetail != null)
                                    {
                                        itemDetail.ItemsRow.CurrentForceNotify();
                                    }
                                })
                                .Subscribe();
                        }
                        else
                        {
                            // Same flow as the money item's shortfall: the credit-empty dialog
                            // first, then the credit list with its close button enabled and the
                            // analytics screen logged again on close.
                            Observable.Concat(
                                Dialog.OpenAsObservable(Dialog.Style.CreditEmpty)
                                    .AsUnitObservable(),
                                CreditList.ShowContentsAsObservable()
                                    .Do(list =>
                                    {
                                        list.CloseButtonEnable.SetValueAndForceNotify(true);
                                        list.OnCloseComplete += () =>
                                        {
                                            //解析 Start
                                            AnalyticsManager.ContentScreen("アイテム購入確認", "ItemShopDetail");
                                            //解析 End
                                        };
                                    })
                                    .AsUnitObservable()).Subscribe();
                        }
                        break;
                }
            });
        }

        private void ContentsUpdate()
        {
            // Fills the panel for the current row, branching on item id. Only the movie case hides
            // frames, and only the money case changes titles and text alignment, so the branches
            // differ in which widgets they write.
            switch (_itemsRow.Status.GetItemId)
            {
                // The movie item shows no price or balance, so the buy, hold and credit frames are
                // hidden and Yes is labelled Play.
                case ItemID.MovieReward:
                    _txtName.text = _itemsRow.Name;
                    _txtDescription.text = _itemsRow.UseDescription;

                    _txtName.text = string.Format("{0}", _itemsRow.Name);
                    _txtYes.SetTextKey("Play");
                    _frameBuy.SetActive(false);
                    _frameHold.SetActive(false);
                    _frameCredit.SetActive(false);
                    _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = ("Cancel").ReturnTextKey();
                    break;

                //所持金の時
                case ItemID.Money:
                    var row = MoneyItems.FindWithCurrentLevel();
                    // The name carries the current level, so a row at level 3 displays as "<name>
                    // Lv.3". Buy shows that level's Money price next to the money currently held,
                    // and the credit frame shows the row's Value.
                    _txtName.text = string.Format("{0} Lv.{1}", _itemsRow.Name, row.Level);
                    _txtDescription.text = _itemsRow.UseDescription;
                    _txtBuyTitle.SetTextKey("BuyItemTextSpirit");
                    _imgBuyIcon.LoadingSprite("items", _itemsRow.ID);
                    _txtBuyValue.text = string.Format("{0}", row.Money.Numbers());
                    _txtBuyValue.alignment = TextAlignmentOptions.MidlineRight;

                    _txtHoldTitle.SetTextKey("HoldTitleSpirito");
                    _imgHoldIcon.LoadingSprite("items", _itemsRow.ID);
                    _txtHoldValue.text = string.Format("{0}", Database.Instance.SaveData.BaseData.Money.Numbers());
                    _txtHoldValue.alignment = TextAlignmentOptions.MidlineRight;

                    _txtCreditValue.text = string.Format("{0}", row.Value.Numbers());
                    _txtYes.SetTextKey("ToAdd");
                    break;

                default:
                    _txtName.text = _itemsRow.Name;
                    _txtDescription.text = _itemsRow.Description;
                    _txtBuyValue.text = string.Format("{0}", _itemsRow.Value.Numbers());
                    // The held count comes from the item inventory by id, and the credit frame
                    // shows the dia price that UseDiaCheck later tests.
                    _txtHoldValue.text = string.Format("{0}", Items.GetItemCount(_itemsRow.ID));
                    _txtCreditValue.text = string.Format("{0}", _itemsRow.Dia.Numbers());
                    if (_itemsRow.Status.GetItemId == ItemID.SmallDevilChance)
                    {
                        // The small-devil chance item shows the current character's small-devil
                        // image in both icon slots, in place of the item icon.
                        _imgBuyIcon.LoadingSprite("characters", Characters.CurrentRow().SmallDevilName());
                        _imgHoldIcon.LoadingSprite("characters", Characters.CurrentRow().SmallDevilName());
                    }
                    else
                    {
                        _imgBuyIcon.LoadingSprite("items", _itemsRow.ID);
                        _imgHoldIcon.LoadingSprite("items", _itemsRow.ID);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a purchase request for one unit by default and sends it once
        /// ApiManager.AuthAsObservable yields an API instance; both callers in this class pass
        /// BuyType.Dia.
        /// </summary>
        private static IObservable<Unit> BuyItemDataAsObservable(int itemId, BuyType buyType, int itemValue = 1)
        {
            var buyItemData = new BuyItemData
            {
                BuyType = buyType,
                ItemId = itemId,
                Value = itemValue
            };

            return ApiManager.AuthAsObservable
                .SelectMany(api => api.Item.BuyItemDataAsObservable(buyItemData));
        }
    }
}
