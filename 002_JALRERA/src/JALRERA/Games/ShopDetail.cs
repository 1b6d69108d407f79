/*
 * Shows a confirmation panel for buying a present item or an avatar, and runs the purchase through
 * the API. Either ContentsUpdate or ContentsAvatarUpdate stores the row and fills the panel. When
 * the row can be paid in two currencies, it also hooks up the pair of avatar purchase buttons.
 * Start wires the single Yes button, which only acts on the present row. Each purchase path checks
 * the saved balance first and then calls BuyItemDataAsObservable. Once the buy completes it raises
 * OnPurchaseComplete and opens a confirmation dialog; if the balance is short it opens an
 * empty-balance dialog instead, and for credit it then opens the credit list.
 */
using System;
using _SQ.Scripts.Api;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;

namespace JALRERA.Games
{
    /// <summary>
    /// Builds on TweenBaseObject, which provides _btnClose, Dismiss and the Start lifecycle hook
    /// used below.
    /// </summary>
    public class ShopDetail : TweenBaseObject<ShopDetail>
    {
        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check even when nobody
        /// has subscribed. It is raised only after the buy request completes, not when it fails.
        /// </summary>
        public event Action OnPurchaseComplete = () => { };

        [Header("Shop Detail")] [SerializeField]
        private Image _imgIcon;

        [SerializeField] private TMPro.TextMeshProUGUI _txtName;
        [SerializeField] private TMPro.TextMeshProUGUI _txtDescription;
        [SerializeField] private TMPro.TextMeshProUGUI _txtPriceTitle;
        /// <summary>
        /// Index 0 is the icon shown for Money prices and index 1 the icon for Dia prices, so the
        /// list needs at least two entries.
        /// </summary>
        [SerializeField] private List<Image> _imgPriceIcon;
        [SerializeField] private TMPro.TextMeshProUGUI _txtPriceValue;
        [SerializeField] private GameObject _frameNormalButtons;
        [Header("Shop Detail:Avatar")]
        [SerializeField] private GameObject _avatarMoneyFrame;
        [SerializeField] private TMPro.TextMeshProUGUI _txtAvatarMoneyTitle;
        [SerializeField] private TMPro.TextMeshProUGUI _txtAvatarMoneyValue;
        [SerializeField] private GameObject _frameAvatarButtons;
        [SerializeField] private Button _btnAvatarCredit;
        [SerializeField] private TMPro.TextMeshProUGUI _txtAvatarCreditYes;
        [SerializeField] private Button _btnAvatarMoney;
        [SerializeField] private TMPro.TextMeshProUGUI _txtAvatarMoneyYes;
        [SerializeField] private Button _btnAvatarNo;
        [SerializeField] private TMPro.TextMeshProUGUI _txtAvatarNo;
        [SerializeField] private Button _btnYes;
        [SerializeField] private TMPro.TextMeshProUGUI _txtYes;
        [Header("Hold")]
        [SerializeField] private GameObject _frameHold;
        [SerializeField] private TMPro.TextMeshProUGUI _txtHoldTitle;
        [SerializeField] private Image _imgHoldIcon;
        [SerializeField] private TMPro.TextMeshProUGUI _txtHoldValue;

        /// <summary>
        /// Set by ContentsUpdate. The Yes button and the avatar purchase buttons read it when
        /// clicked, so they act on whichever row was stored last.
        /// </summary>
        private PresentsRow _presentsRow;
        /// <summary>
        /// Set by ContentsAvatarUpdate and read by the avatar purchase buttons that method
        /// subscribes.
        /// </summary>
        private AvatarsRow _avatarsRow;

        /// <summary>
        /// base.Start runs first so the inherited setup is in place before the labels are localised
        /// and the click handler is attached.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            _txtPriceTitle.SetTextKey("CreditTitleText");
            _txtAvatarMoneyTitle.SetTextKey("SpiritoTitleText");
            _txtHoldTitle.SetTextKey("HoldTitleText");
            _txtYes.SetTextKey("Buy");
            _txtAvatarCreditYes.SetTextKey("Buy");
            _txtAvatarMoneyYes.SetTextKey("Buy");
            _txtAvatarNo.SetTextKey("Cancel");
            // Takes the first text component under the inherited close button and gives it the
            // localised cancel label.
            _btnClose.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "Cancel".ReturnTextKey();
            
            // The same screen name is logged again when the credit list opened from a failed Dia
            // purchase is closed, so analytics returns to this screen.
            AnalyticsManager.ContentScreen("プレゼント購入確認", "ShopDetail");
            
            // Clicks that arrive before ContentsUpdate has stored a present row are dropped by the
            // filter. Avatar rows are never handled by this button.
            _btnYes.OnClickAsObservable()
                .Where(_ => _presentsRow != null)
                .Subscribe(_ =>
                {
                    SoundManager.PlaySE("OK");

                    // IsMoney chooses which currency pays for the item. The Money branch checks
                    // the Money balance, and the other branch checks and spends Dia.
                    if (_presentsRow.IsMoney())
                    {
                        AnalyticsManager.SelectContent("ボタン", "プレゼント購入_スピリト");
                        
                        // The balance is checked locally before any request is sent. If the check
                        // fails, no purchase call is made at all.
                        if (Database.Instance.SaveData.UseMoneyCheck(_presentsRow.Money))
                        {
                            // Concat opens the confirmation dialog only after the buy observable
                            // has completed. If the buy errors, the chain ends: neither
                            // DoOnCompleted nor the dialog runs.
                            BuyItemDataAsObservable(_presentsRow.ID, Item.BuyType.Money)
                                .AsUnitObservable()
                                .DoOnCompleted(() => { OnPurchaseComplete(); })
                                .Concat(
                                    Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                        .Do(dialog =>
                                        {
                                            // A name longer than 12 characters passes "54" as the
                                            // first format argument, and one of 12 or fewer passes
                                            // "58". For example, a 15-character name gives 54 and
                                            // a 12-character name gives 58.
                                            var length = _presentsRow.Name.Length > 12 ? 54 : 58;
                                            dialog.TitleText = "BuyPresentItem".ReturnTextKey();
                                            dialog.DetailText = "BuyPresentItemDetail".ReturnTextKeyFormatSecond(length.ToString(), _presentsRow.Name);
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            // A short Money balance only shows a dialog. Unlike the Dia path, no
                            // further screen is opened.
                            Dialog.OpenAsObservable(Dialog.Style.MoneyEmpty).Subscribe();
                        }
                    }
                    else
                    {
                        AnalyticsManager.SelectContent("ボタン", "プレゼント購入_ソウルストーン");
                        
                        if (Database.Instance.SaveData.UseDiaCheck(_presentsRow.Dia))
                        {
                            
                            BuyItemDataAsObservable(_presentsRow.ID, Item.BuyType.Dia)
                                .AsUnitObservable()
                                .DoOnCompleted(() => { OnPurchaseComplete(); })
                                .Concat(
                                    Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                        .Do(dialog =>
                                        {
                                            var length = _presentsRow.Name.Length > 12 ? 54 : 58;
                                            dialog.TitleText = "BuyPresentItem".ReturnTextKey();
                                            dialog.DetailText =
                                                "BuyPresentItemDetail".ReturnTextKeyFormatSecond(length.ToString(),
                                                    _presentsRow.Name);
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            // The credit list is opened only after the CreditEmpty dialog's
                            // observable completes. The list's close button is forced on.
                            Dialog.OpenAsObservable(Dialog.Style.CreditEmpty)
                                .AsUnitObservable()
                                .Concat(
                                    TweenBaseObject<CreditList>.ShowContentsAsObservable(null)
                                        .Do(list =>
                                        {
                                            list.CloseButtonEnable.SetValueAndForceNotify(true);
                                            // This handler is added to each credit list instance
                                            // opened here, and it re-logs this screen when the
                                            // list closes.
                                            list.OnCloseComplete += () => { AnalyticsManager.ContentScreen("プレゼント購入確認", "ShopDetail"); };
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                    }

                    // Runs right after the purchase or dialog chain is subscribed, so the panel
                    // closes without waiting for the request or the dialog.
                    Dismiss();
                });
        }

        /// <summary>
        /// アイテムの表示内容更新
        /// </summary>
        public void ContentsUpdate(PresentsRow presentsRow)
        {
            // The stored row drives both the layout below and the click handlers, which read the
            // field at click time rather than capturing this argument.
            _presentsRow = presentsRow;
            _txtName.text = $"{_presentsRow.Name}";
            // The hold count comes from the local item store for this ID. The hold icon is always
            // hidden.
            _imgHoldIcon.enabled = false;
            _txtHoldValue.text = $"{Items.GetItemCount(_presentsRow.ID)}";

            // Rows payable in both currencies get the avatar layout. The Money price goes in the
            // avatar money frame, the Dia price goes in the main price field, and the single Yes
            // button is replaced by separate credit and money buttons.
            if (_presentsRow.IsDiaMoney())
            {
                _avatarMoneyFrame.SetActive(true);
                _txtAvatarMoneyValue.text = _presentsRow.Money.Numbers();
                _txtDescription.gameObject.SetActive(false);
                _txtPriceTitle.SetTextKey("CreditTitleText");
                // Forces the Dia icon, because in this layout the main price field always shows
                // Dia.
                _imgPriceIcon[0].enabled = false;
                _imgPriceIcon[1].enabled = true;
                _txtPriceValue.text = _presentsRow.Dia.Numbers();
                _frameNormalButtons.SetActive(false);
                _frameAvatarButtons.SetActive(true);
                _btnAvatarNo.gameObject.SetActive(true);
                
                // Pays with Dia. It follows the same check, buy, callback, confirm sequence as the
                // Yes button's Dia branch, and falls back to the credit list when the balance is
                // short.
                _btnAvatarCredit.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        AnalyticsManager.SelectContent("ボタン", "プレゼント購入_ソウルストーン");
                        SoundManager.PlaySE("OK");

                        if (Database.Instance.SaveData.UseDiaCheck(_presentsRow.Dia))
                        {
                            
                            BuyItemDataAsObservable(_presentsRow.ID, Item.BuyType.Dia)
                                .AsUnitObservable()
                                .DoOnCompleted(() => { OnPurchaseComplete();})
                                .Concat(
                                    Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                        .Do(dialog =>
                                        {
                                            var length = _presentsRow.Name.Length > 12 ? 54 : 58;
                                            dialog.TitleText = "BuyPresentItem".ReturnTextKey();
                                            dialog.DetailText =
                                                "BuyPresentItemDetail".ReturnTextKeyFormatSecond(length.ToString(),
                                                    _presentsRow.Name);
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            Dialog.OpenAsObservable(Dialog.Style.CreditEmpty)
                                .AsUnitObservable()
                                .Concat(
                                    TweenBaseObject<CreditList>.ShowContentsAsObservable(null)
                                        .Do(list =>
                                        {
                                            list.CloseButtonEnable.SetValueAndForceNotify(true);
                                            list.OnCloseComplete += () => { AnalyticsManager.ContentScreen("プレゼント購入確認", "ShopDetail"); };
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        Dismiss();
                    });

                // Pays with Money. It follows the same sequence as the Yes button's Money branch,
                // and shows only the MoneyEmpty dialog when the balance is short.
                _btnAvatarMoney.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        AnalyticsManager.SelectContent("ボタン", "プレゼント購入_スピリト");
                        SoundManager.PlaySE("OK");

                        if (Database.Instance.SaveData.UseMoneyCheck(_presentsRow.Money))
                        {
                            BuyItemDataAsObservable(_presentsRow.ID, Item.BuyType.Money)
                                .AsUnitObservable()
                                .DoOnCompleted(() => { OnPurchaseComplete();})
                                .Concat(
                                    Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                        .Do(dialog =>
                                        {
                                            var length = _presentsRow.Name.Length > 12 ? 54 : 58;
                                            dialog.TitleText = "BuyPresentItem".ReturnTextKey();
                                            dialog.DetailText = "BuyPresentItemDetail".ReturnTextKeyFormatSecond(length.ToString(), _presentsRow.Name);
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            Dialog.OpenAsObservable(Dialog.Style.MoneyEmpty).Subscribe();
                        }
                        Dismiss();
                    });

                // Reuses the close button's own click listeners, so cancelling behaves the same as
                // pressing close.
                _btnAvatarNo.OnClickAsObservable()
                    .Subscribe(_ => { _btnClose.onClick.Invoke(); });
            }
            else
            {
                // Single-currency rows use the normal Yes button handled in Start, so the avatar
                // frame and its buttons are hidden.
                _avatarMoneyFrame.SetActive(false);
                _frameNormalButtons.SetActive(true);
                _frameAvatarButtons.SetActive(false);
                _btnAvatarNo.gameObject.SetActive(false);
                
                _txtDescription.text = _presentsRow.Description;

                if (_presentsRow.IsMoney())
                {
                    _txtPriceTitle.SetTextKey("SpiritoTitleText");
                }
                else
                {
                    _txtPriceTitle.SetTextKey("CreditTitleText");
                }
                // The icon, title and value all follow IsMoney. A Money row shows icon 0 and the
                // Money amount, and any other row shows icon 1 and the Dia amount.
                _imgPriceIcon[0].enabled = _presentsRow.IsMoney();
                _imgPriceIcon[1].enabled = !_presentsRow.IsMoney();
                _txtPriceValue.text = _presentsRow.IsMoney() ? _presentsRow.Money.Numbers() : _presentsRow.Dia.Numbers();
            }
        }
        /// <summary>
        /// アバターの表示内容更新
        /// </summary>
        public void ContentsAvatarUpdate(AvatarsRow avatarsRow)
        {
            // The avatar row is kept separate from _presentsRow, so the Yes button handler in
            // Start does not act on avatars.
            _avatarsRow = avatarsRow;
            _txtName.text = $"{_avatarsRow.Name}";
            _imgHoldIcon.enabled = false;
            _txtHoldValue.text = $"{Items.GetItemCount(_avatarsRow.ID)}";

            // Only avatar rows change the layout and get button handlers. For other rows just the
            // name and hold count above are updated.
            if (_avatarsRow.IsAvatar)
            {
                _avatarMoneyFrame.SetActive(true);
                _txtAvatarMoneyValue.text = _avatarsRow.Money.Numbers();
                _txtDescription.gameObject.SetActive(false);
                // Shows the localised title for key SpiritoTitleText next to the Dia price value
                // set below.
                _txtPriceTitle.SetTextKey("SpiritoTitleText");
                _imgPriceIcon[0].enabled = false;
                _imgPriceIcon[1].enabled = true;
                _txtPriceValue.text = _avatarsRow.Dia.Numbers();
                _frameNormalButtons.SetActive(false);
                _frameAvatarButtons.SetActive(true);
                _btnAvatarNo.gameObject.SetActive(true);

                // Same Dia purchase sequence as the present version, but it reads ID, price and
                // name from _avatarsRow.
                _btnAvatarCredit.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        AnalyticsManager.SelectContent("ボタン", "プレゼント購入_ソウルストーン");
                        SoundManager.PlaySE("OK");

                        if (Database.Instance.SaveData.UseDiaCheck(_avatarsRow.Dia))
                        {
                            BuyItemDataAsObservable(_avatarsRow.ID, Item.BuyType.Dia)
                                .AsUnitObservable()
                                .DoOnCompleted(() => { OnPurchaseComplete();})
                                .Concat(
                                    Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                        .Do(dialog =>
                                        {
                                            var length = _avatarsRow.Name.Length > 12 ? 54 : 58;
                                            dialog.TitleText = "BuyPresentItem".ReturnTextKey();
                                            dialog.DetailText =
                                                "BuyPresentItemDetail".ReturnTextKeyFormatSecond(length.ToString(),
                                                    _avatarsRow.Name);
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            Dialog.OpenAsObservable(Dialog.Style.CreditEmpty)
                                .AsUnitObservable()
                                .Concat(
                                    TweenBaseObject<CreditList>.ShowContentsAsObservable(null)
                                        .Do(list =>
                                        {
                                            list.CloseButtonEnable.SetValueAndForceNotify(true);
                                            list.OnCloseComplete += () => { AnalyticsManager.ContentScreen("プレゼント購入確認", "ShopDetail"); };
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        Dismiss();
                    });

                // Same Money purchase sequence as the present version, using _avatarsRow's Money
                // price.
                _btnAvatarMoney.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        AnalyticsManager.SelectContent("ボタン", "プレゼント購入_スピリト");
                        SoundManager.PlaySE("OK");

                        if (Database.Instance.SaveData.UseMoneyCheck(_avatarsRow.Money))
                        {
                            BuyItemDataAsObservable(_avatarsRow.ID, Item.BuyType.Money)
                                .AsUnitObservable()
                                .DoOnCompleted(() => { OnPurchaseComplete();})
                                .Concat(
                                    Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                        .Do(dialog =>
                                        {
                                            var length = _avatarsRow.Name.Length > 12 ? 54 : 58;
                                            dialog.TitleText = "BuyPresentItem".ReturnTextKey();
                                            dialog.DetailText = "BuyPresentItemDetail".ReturnTextKeyFormatSecond(length.ToString(), _avatarsRow.Name);
                                        })
                                        .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            Dialog.OpenAsObservable(Dialog.Style.MoneyEmpty).Subscribe();
                        }
                        Dismiss();
                    });

                _btnAvatarNo.OnClickAsObservable()
                    .Subscribe(_ => { _btnClose.onClick.Invoke(); });
            }
        }
        
        /// <summary>
        /// itemValue defaults to 1, so every caller in this class buys a single unit of the item.
        /// </summary>
        private static IObservable<Unit> BuyItemDataAsObservable(int itemId, Item.BuyType buyType, int itemValue = 1)
        {
            var buyItemData = new Item.BuyItemData()
            {
                BuyType = buyType,
                ItemId = itemId,
                Value = itemValue
            };

            // Observable.Create defers the work: nothing is sent until the result is subscribed.
            // Each subscription authenticates and sends its own buy request, and disposing it
            // disposes the inner chain.
            return Observable.Create<Unit>(observer =>
                {
                    // SelectMany issues one buy call for each value the auth observable emits, and
                    // forwards the buy results, completion and errors to the caller's observer.
                    return Manager.ApiManager.AuthAsObservable
                        .SelectMany(api => api.Item.BuyItemDataAsObservable(buyItemData))
                        .Subscribe(observer);
                }
            );
        }
    }
}
