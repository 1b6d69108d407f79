/*
 * Returns the player from the tap mini-game to the home screen when the button is pressed, either
 * by a tap or through OnClick. The press first sends the value stored under "Spirit" in
 * PlayerPrefs to the item API. Only after that call completes does it clear internal data, switch
 * the menu, clear spawned actors and unload the scene. The optional callback runs last, after the
 * unload animation finishes.
 */
using PrimeFramework.Event;
using PrimeFramework.DI;
using Games.Scripts.TapGame.Manager;
using Games.Scripts.TapGame.Module;
using JALRERA.Manager;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using JALRERA.Games;
using JALRERA.Utility;
using UniRx;

namespace Games.Scripts.TapGame.Event
{
    public class BackUi : MonoBehaviour, ISubcriber
    {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private TextMeshProUGUI _txtButton;

        private Action _onComplete;

        /// <summary>
        /// Wires the click pipeline once; the button starts disabled while the tutorial is not
        /// completed.
        /// </summary>
        void Start()
        {
            _txtButton.SetTextKey("BackKana");
            
            // Falls back to a Button on the same GameObject when none is assigned in the
            // inspector.
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            _button.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SoundManager.PlaySE("Cancel");
                    
                    var dia = 0;

                    // PointModule writes this key as points are earned; it reads 0 if the key was
                    // never set.
                    var money = PlayerPrefs.GetInt("Spirit");

                    var itemDatas = new List<MiniGameItemData>();

                    ApiManager.AuthAsObservable
                        .SelectMany(api =>
                        {
                            return api.Item.CollectiveReceiptItemDataAsObservable
                            (
                                MiniGameType.TapGame,
                                dia,
                                money,
                                itemDatas
                            );
                        })
                        .DoOnCompleted(() =>
                        {
                            // These teardown steps run only when the API observable completes; if
                            // it errors instead, none of them run.
                            InternalGameData.DeleteInternalData();
                            UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home);
                            // Removes all spawned characters and treasure boxes through the actor
                            // factory bound under TapGameManager.
                            Container.Bind<TapGameManager, ActorFactoryModule>(this)
                                .Subscribe(module => {
                                    module.Clear();
                                });

                            UIManager.UnloadSceneAnimateAsObservable("TapGame")
                                .DoOnCompleted(() =>
                                {
                                    SoundManager.PlayBGM("Home");
                                    UIManager.Footer.gameObject.SetActive(true);
                                    // _onComplete is only set by OnClick, so a plain tap invokes
                                    // whatever an earlier OnClick stored, or nothing.
                                    _onComplete?.Invoke();
                                }).Subscribe();
                        })
                        .Subscribe();
                });

            if (TutorialManager.IsCompleted == false)
            {
                _button.interactable = false;
            }
        }

        public void OnClick(Action complete)
        {
            _onComplete = complete;
            // Invoking onClick directly runs its listeners even when the button is not
            // interactable, so this path works before the tutorial is done.
            _button.onClick.Invoke();
        }
    }
}
