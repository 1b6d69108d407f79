/*
 * Drives the menu of a replay talk screen. Start first localizes the four button labels, then
 * watches ReflectionDataProperty so that Prev is disabled at episode 1 and Next at episode 10.
 * Each button is wired by its position in _menuButtons, cast to MenuButton. Prev, Repeat and Next
 * push the current data to _hellTalk with StartEP shifted by -1, 0 or +1. Close restores the menu
 * canvas and footer and returns the UI to Home, and EnableMenu shows or hides the whole menu
 * frame.
 */
using System.Collections.Generic;
using System.Linq;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace JALRERA.Games.UI.Utages.HellTalk
{
    /// <summary>
    /// 地獄＝回想ADスクリプトを管理するクラス
    /// </summary>
    public class TalkReflection : MonoBehaviour
    {
        [Header("Utage")]
        [SerializeField] private AdvEngine _engine = default;

        /// <summary>
        /// Uses the serialized engine if set; otherwise it finds the first AdvEngine in the scene
        /// and caches it in _engine.
        /// </summary>
        private AdvEngine Engine => _engine ?? (_engine = FindObjectOfType<AdvEngine>());
        [SerializeField] private UtageHellTalk _hellTalk = default;

        [Header("Menu Contents")]
        [SerializeField] private GameObject _frameMenus = default;   // お話した人モード画面のメニュー部欄の最上位フレーム
        [SerializeField] private List<Button> _menuButtons = default;    // 前へ・繰り返し・次へ・閉じる ボタンのリスト
        [SerializeField] private List<TextMeshProUGUI> _menuTitles = default;    // 前へ・繰り返し・次へ・閉じる ボタンのタイトルのリスト

        [SerializeField] private TextMeshProUGUI _txtPrev = default;
        [SerializeField] private TextMeshProUGUI _txtRepeat = default;
        [SerializeField] private TextMeshProUGUI _txtNext = default;
        [SerializeField] private TextMeshProUGUI _txtClose = default;

        public UniRx.ReactiveProperty<UtageHellTalk.ReflectionData> ReflectionDataProperty =
            new UniRx.ReactiveProperty<UtageHellTalk.ReflectionData>();

        private void Start()
        {
            _txtPrev.SetTextKey("Prev");
            _txtRepeat.SetTextKey("Repeat");
            _txtNext.SetTextKey("Next");
            _txtClose.SetTextKey("Close");

            // Null values are filtered out, so the buttons keep their previous interactable state
            // until real data arrives.
            ReflectionDataProperty
                .Where(data => data != null)
                .Subscribe(data =>
                {
                    // For example, StartEP 1 disables Prev and keeps Next enabled, StartEP 5
                    // enables both, and StartEP 10 disables Next.
                    _menuButtons[(int) MenuButton.Prev].interactable = data.StartEP != 1;
                    _menuButtons[(int) MenuButton.Next].interactable = data.StartEP != 10;
                });

            _menuButtons.ToObservable()
                .Subscribe(button =>
                {
                    // The button's list index becomes its role, so _menuButtons must be ordered
                    // Prev, Repeat, Next, Close to match the enum.
                    var menu = (MenuButton) _menuButtons.IndexOf(button);
                    switch (menu)
                    {
                        case MenuButton.Prev:
                            button.OnClickAsObservable()
                                .Subscribe(_ =>
                                {
                                    var data = ReflectionDataProperty.Value;
                                    // Decrements StartEP on the object held by
                                    // ReflectionDataProperty itself, then hands that same object
                                    // to _hellTalk.
                                    data.StartEP--;
                                    // SetValueAndForceNotify publishes even when the reference is
                                    // unchanged, which is the case here because the object was
                                    // changed in place.
                                    _hellTalk.ReflectionDataProperty.SetValueAndForceNotify(data);
                                });
                            break;
                        case MenuButton.Repeat:
                            button.OnClickAsObservable()
                                .Subscribe(_ => { _hellTalk.ReflectionDataProperty.SetValueAndForceNotify(ReflectionDataProperty.Value); });
                            break;
                        case MenuButton.Next:
                            button.OnClickAsObservable()
                                .Subscribe(_ =>
                                {
                                    var data = ReflectionDataProperty.Value;
                                    data.StartEP++;
                                    _hellTalk.ReflectionDataProperty.SetValueAndForceNotify(data);
                                });
                            break;
                        case MenuButton.Close:
                            button.OnClickAsObservable()
                                .Do(_ =>
                                {
                                    UIManager.MenuUiCanvas.enabled = true;
                                    UIManager.Footer.gameObject.SetActive(true);

                                    // Forced so that Home is pushed even when MenuIndexProperty
                                    // already holds Home.
                                    UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home);
                                })
                                .Subscribe();
                            break;
                        default:
                            break;
                    }
                });
        }

        public void EnableMenu(bool isEnable)
        {
            _frameMenus.SetActive(isEnable);
        }

        /// <summary>
        /// ゲームの状態
        /// </summary>
        private enum GameState
        {
            /// <summary>
            /// 待ち状態
            /// </summary>
            Wait,
            /// <summary>
            /// シナリオ再生中
            /// </summary>
            Scenario
        }

        /// <summary>
        /// メニューのボタン
        /// </summary>
        private enum MenuButton
        {
            /// <summary>
            /// Member order must equal the button indexes in _menuButtons and _menuTitles.
            /// </summary>
            Prev,
            Repeat,
            Next,
            Close
        }
    }
}
