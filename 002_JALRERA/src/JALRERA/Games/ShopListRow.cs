/*
 * Fills one row of the shop list from either a present row or an avatar row, and opens a
 * ShopDetail popup when the row's purchase button is pressed. Each static factory creates a row
 * through ContentChildren and then runs the matching fill method. That method stores the data row,
 * sets the name, icon and price frames, and subscribes to selectedObserver. Start connects the
 * purchase button to selectedObserver, so pressing it leads to the subscription made during fill.
 * OnPurchaseCompletion is set by the owning list after creation and is read only when a popup is
 * built.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games {
    /// <summary>
    /// One purchasable entry in the shop list; only one of _presentsRow and _avatarsRow is filled,
    /// depending on which factory made it.
    /// </summary>
    public class ShopListRow : ContentChildren<ShopListRow> {
        [SerializeField]
        private TextMeshProUGUI _txtName;

        [SerializeField]
        private TextMeshProUGUI _txtPriceValue;

        [SerializeField]
        private TextMeshProUGUI _txtDescription;

        [SerializeField]
        private TextMeshProUGUI _txtAvatarMoneyValue;

        [SerializeField]
        private Image _imgBackground;

        [SerializeField]
        private Image _imgIconBackground;

        [SerializeField]
        private Image _imgIcon;

        [SerializeField]
        private GameObject _avatarMoneyFrame;

        [SerializeField]
        private GameObject _priceValueFrame;

        [SerializeField]
        private TextMeshProUGUI _txtPurchase;

        [SerializeField]
        private Button _btnPurchase;

        [SerializeField]
        private GameObject _frameSoldOut;
        
        [SerializeField] private Image _imgCharacterIcon;

        private PresentsRow _presentsRow;

        private AvatarsRow _avatarsRow;

        /// <summary>
        /// Set by the owner after the row exists. It is passed on to the detail popup's
        /// OnPurchaseComplete only for rows whose data marks them as avatars.
        /// </summary>
        public Action OnPurchaseCompletion;

        /// <summary>
        /// Creates a row and fills it from a present once ContentChildren hands the new row on.
        /// </summary>
        public static IObservable<ShopListRow> CreateAsObservable(PresentsRow presentsRow) {
            return ContentChildren<ShopListRow>.CreateAsObservable()
                                               .Do(row => row.ContentsUpdate(presentsRow));
        }

        /// <summary>
        /// Same as CreateAsObservable, but fills the row from an avatar.
        /// </summary>
        public static IObservable<ShopListRow> CreateAvatarAsObservable(AvatarsRow avatarsRow) {
            return ContentChildren<ShopListRow>.CreateAsObservable()
                                               .Do(row => row.ContentsAvatarUpdate(avatarsRow));
        }

        private void Start() {
            // Points the base class's targetObject at the purchase button.
            targetObject = _btnPurchase.gameObject;
            _txtPurchase.SetTextKey("Buy");
            // The button only signals selectedObserver; the popup logic lives in the subscription
            // each fill method adds.
            _btnPurchase.OnClickAsObservable().Subscribe(_ => { selectedObserver.OnNext(Unit.Default); });
        }

        /// <summary>
        /// Shows a present and decides which price frames appear. It also subscribes the purchase
        /// popup for this present to selectedObserver.
        /// </summary>
        private void ContentsUpdate(PresentsRow presentsRow) {
            _presentsRow = presentsRow;
            _imgIcon.LoadingSprite("presents", _presentsRow.ID);
            _txtName.text = $"{_presentsRow.Name}";
            // Presents never show a character icon; only the avatar path can turn it on.
            _imgCharacterIcon.gameObject.SetActive(false);
            // Each button press creates a new ShopDetail for the stored present, shows it under
            // the menu UI and logs the selection.
            selectedObserver.Where(_ => _presentsRow != null).Subscribe(_ => {
                                                                            AnalyticsManager
                                                                               .SelectContent("ボタン",
                                                                                              _presentsRow.Name);
                                                                            SoundManager.PlaySE("OK");
                                                                            ShopDetail.Create(
                                                                                shopDetail => {
                                                                                    shopDetail
                                                                                       .ContentsUpdate(_presentsRow);
                                                                                    shopDetail.Show();
                                                                                    shopDetail
                                                                                       .SetParent(UIManager
                                                                                                     .MenuUiRectTransform);
                                                                                    // Only avatar presents forward the completion
                                                                                    // callback, so buying an ordinary present does not
                                                                                    // rebuild the list. The null check reads the field
                                                                                    // at click time.
                                                                                    if (_presentsRow.IsAvatar && OnPurchaseCompletion != null) {
                                                                                        shopDetail.OnPurchaseComplete +=
                                                                                            OnPurchaseCompletion;
                                                                                    }
                                                                                    
                                                                                    // When the popup closes, the shop screen view is
                                                                                    // logged again.
                                                                                    shopDetail.OnCloseComplete +=
                                                                                        () => { 
                                                                                        AnalyticsManager
                                                                                           .ContentScreen("プレゼントショップ",
                                                                                                          "ShopList");
                                                                                    };
                                                                                });
           
                                                                        });
            // An avatar present shows Dia in the avatar money frame and Money in the price frame,
            // as an avatar does, with no description.
            if (_presentsRow.IsAvatar) {
                _imgIconBackground.LoadingSprite("utilities", "BgGreen");
                _avatarMoneyFrame.SetActive(true);
                _priceValueFrame.SetActive(true);
                _txtAvatarMoneyValue.text = $"{_presentsRow.Dia.Numbers()}";
                _txtDescription.gameObject.SetActive(false);
                _txtPriceValue.text = $"{_presentsRow.Money.Numbers()}";
            } else {
                // Non-avatar presents show their description unless they cost both currencies. The
                // frames are only ever turned on here, never off, so a frame the branch does not
                // touch keeps its prefab state.
                _imgIconBackground.LoadingSprite("utilities", "BgGreen");
                _txtDescription.text = _presentsRow.Description;
                // Checked in order: both currencies first, then Money only, and otherwise Dia
                // only. A Money-only present shows just the price frame.
                if (_presentsRow.IsDiaMoney()) {
                    _txtDescription.gameObject.SetActive(false);
                    _priceValueFrame.SetActive(true);
                    _txtPriceValue.text = $"{_presentsRow.Money.Numbers()}";
                    _avatarMoneyFrame.SetActive(true);
                    _txtAvatarMoneyValue.text = $"{_presentsRow.Dia.Numbers()}";
                } else if (_presentsRow.IsMoney()) {
                    _priceValueFrame.SetActive(true);
                    _txtPriceValue.text = $"{_presentsRow.Money.Numbers()}";
                } else {
                    _avatarMoneyFrame.SetActive(true);
                    _txtAvatarMoneyValue.text = $"{_presentsRow.Dia.Numbers()}";
                }
            }
        }

        /// <summary>
        /// Shows an avatar and sets its character icon and sold-out mark. It also subscribes the
        /// purchase popup for this avatar to selectedObserver.
        /// </summary>
        private void ContentsAvatarUpdate(AvatarsRow avatarsRow) {
            _avatarsRow = avatarsRow;
            _imgIcon.LoadingSprite("presents", _avatarsRow.ID);
            _txtName.text = $"{_avatarsRow.Name}";
            // Works like the present popup, but fills ShopDetail from the avatar row.
            selectedObserver.Where(_ => _avatarsRow != null).Subscribe(_ => {
                                                                            AnalyticsManager
                                                                               .SelectContent("ボタン",
                                                                                              _avatarsRow.Name);
                                                                            SoundManager.PlaySE("OK");
                                                                            ShopDetail.Create(
                                                                                shopDetail => {
                                                                                    shopDetail
                                                                                       .ContentsAvatarUpdate(_avatarsRow);
                                                                                    shopDetail.Show();
                                                                                    shopDetail
                                                                                       .SetParent(UIManager
                                                                                                     .MenuUiRectTransform);
                                                                                    if (_avatarsRow.IsAvatar && OnPurchaseCompletion != null) {
                                                                                        shopDetail.OnPurchaseComplete +=
                                                                                            OnPurchaseCompletion;
                                                                                    }
                                                                                    shopDetail.OnCloseComplete +=
                                                                                        () => { 
                                                                                        AnalyticsManager
                                                                                           .ContentScreen("プレゼントショップ",
                                                                                                          "ShopList");
                                                                                    };
                                                                                });
                                                                        });
            // When the avatar row is not flagged as an avatar, only the name, icon and sold-out
            // mark below are set.
            if (_avatarsRow.IsAvatar) {
                _imgIconBackground.LoadingSprite("utilities", "BgGreen");
                _avatarMoneyFrame.SetActive(true);
                _priceValueFrame.SetActive(true);
                _txtAvatarMoneyValue.text = $"{_avatarsRow.Dia.Numbers()}";
                _txtDescription.gameObject.SetActive(false);
                _txtPriceValue.text = $"{_avatarsRow.Money.Numbers()}";
                // The character icon appears only when the avatar names a character. Its sprite is
                // looked up by that character master's Spell.
                if (_avatarsRow.IsCharactarEmpty()) {
                    _imgCharacterIcon.gameObject.SetActive(false);
                } else {
                    _imgCharacterIcon.gameObject.SetActive(true);
                    _imgCharacterIcon.LoadingSprite("characters", Characters.FindMaster(_avatarsRow.CharacterID).Spell);
                }
            }
            // Runs for every avatar row, so a purchased avatar is marked sold out whenever the
            // list is rebuilt.
            _frameSoldOut.SetActive(_avatarsRow.IsAvatarPurchased());
        }
    }
}
