/*
 * Drives the six-button bottom menu. On Start it labels each button by text key and wires its
 * click. Home fades out, then clears the menu layer or unloads a non-Home scene; every other
 * button shows its own list in the menu layer. Each click first calls ChangeButton, which makes
 * all buttons interactable again, raises OnChangeFooterMenu and moves MenuIndexProperty back to
 * Home. The list buttons then turn themselves non-interactable, so the one non-interactable button
 * marks the current tab. SetEnable switches the Button components on or off without touching that
 * selection state.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class Footer : ContentChildren<Footer>
    {
        [SerializeField] private Button _btnHome;
        [SerializeField] private TextMeshProUGUI _txtHome;
        [SerializeField] private Button _btnDevil;
        [SerializeField] private TextMeshProUGUI _txtDevil;
        [SerializeField] private Button _btnArea;
        [SerializeField] private TextMeshProUGUI _txtArea;
        [SerializeField] private Button _btnShop;
        [SerializeField] private TextMeshProUGUI _txtShop;
        [SerializeField] private Button _btnItem;
        [SerializeField] private TextMeshProUGUI _txtItem;
        [SerializeField] private Button _btnDia;
        [SerializeField] private TextMeshProUGUI _txtDia;

        /// <summary>
        /// Fires from ChangeButton on every footer click, before the clicked button's own action
        /// runs; listeners get no payload, only the signal.
        /// </summary>
        public Subject<Unit> OnChangeFooterMenu = new Subject<Unit>();

        private void Start()
        {
            _txtHome.SetTextKey("Home");
            _txtDevil.SetTextKey("Devil");
            _txtArea.SetTextKey("Area");
            _txtShop.SetTextKey("Shop");
            _txtItem.SetTextKey("Item");
            _txtDia.SetTextKey("Dia");

            // 見た目の対応
            if (UIManager.CurrentSceneName == "Home")
            {
                // Home is made clickable when the footer starts inside the Home scene; no other
                // button state is set here.
                _btnHome.interactable = true;
            }

            _btnHome.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeButton();
                SoundManager.PlaySE("Cancel");

                // Apart from the sound and the button reset, Home does nothing when the menu layer
                // is already empty and the current scene is Home; otherwise cleanup waits for the
                // fade.
                if (UIManager.MenuUiRectTransform.childCount > 0 || UIManager.CurrentSceneName != "Home")
                {
                    UIManager.FadeInOutAnimationAsObservable().Subscribe(isFadeout =>
                    {
                        // The fade observable reports a flag, and cleanup runs only on the
                        // notification where it is true, so content is removed while the screen is
                        // covered.
                        if (isFadeout)
                        {
                            // メニュー下層のコンテンツを削除します
                            if (UIManager.MenuUiRectTransform.childCount > 0)
                            {
                                UIManager.MenuUiRectTransform.RemoveChildrens();
                            }

                            // Goシーンを閉じてください
                            if (UIManager.CurrentSceneName != "Home")
                            {
                                // Unloads whichever scene is current, by name; the subscription is
                                // started and not kept.
                                UIManager.UnloadSceneAnimateAsObservable(UIManager.CurrentSceneName).Subscribe();
                            }
                        }
                    });
                }
            });

            _btnDevil.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeButton();
                SoundManager.PlaySE("OK");
                // This must follow ChangeButton, which sets every button interactable again;
                // turning this one off afterwards leaves it marked as the selected tab.
                _btnDevil.interactable = false;
                // The menu layer is cleared before the new list is shown, so two footer lists
                // never share it.
                UIManager.MenuUiRectTransform.RemoveChildrens();
                CharaList.ShowingContentsAsObservable().Subscribe();
            });

            _btnArea.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeButton();
                SoundManager.PlaySE("OK");
                _btnArea.interactable = false;
                UIManager.MenuUiRectTransform.RemoveChildrens();
                AreaList.ShowingContentsAsObservable().Subscribe();
            });

            _btnShop.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeButton();
                SoundManager.PlaySE("OK");
                _btnShop.interactable = false;
                UIManager.MenuUiRectTransform.RemoveChildrens();
                ShopList.ShowingContentsAsObservable().Subscribe();
            });

            _btnItem.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeButton();
                SoundManager.PlaySE("OK");
                _btnItem.interactable = false;
                UIManager.MenuUiRectTransform.RemoveChildrens();
                ItemList.ShowingContentsAsObservable().Subscribe();
            });

            _btnDia.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeButton();
                SoundManager.PlaySE("OK");
                _btnDia.interactable = false;
                UIManager.MenuUiRectTransform.RemoveChildrens();
                CreditList.ShowingContentsAsObservable().Subscribe();
            });
        }

        public void ChangeButton()
        {
            _btnHome.interactable = true;
            _btnDevil.interactable = true;
            _btnArea.interactable = true;
            _btnShop.interactable = true;
            _btnItem.interactable = true;
            _btnDia.interactable = true;

            OnChangeFooterMenu.OnNext(Unit.Default);

            // The menu index is forced to Home only when it is elsewhere, so a footer click made
            // while already on Home raises no menu-index notification.
            if (UIManager.MenuIndexProperty.Value != UIManager.Menu.Home)
            {
                UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home);
            }
        }

        public void SetEnable(bool isEnable)
        {
            // Uses enabled rather than interactable, so the selection marking set by the click
            // handlers and ChangeButton stays as it is.
            _btnHome.enabled = isEnable;
            _btnDevil.enabled = isEnable;
            _btnArea.enabled = isEnable;
            _btnShop.enabled = isEnable;
            _btnItem.enabled = isEnable;
            _btnDia.enabled = isEnable;
        }
    }
}
