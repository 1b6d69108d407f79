/*
 * A singleton that holds the header, footer, cameras, canvases and event system, and hands them
 * out through static properties that read the one instance. Pickup highlighting has two modes. It
 * either clones a target onto a dark panel, or it disables every other enabled Button and keeps
 * them in a static list that ResetPickupUI later re-enables. Dialogs and web view panels are sized
 * and kept in lists so they can be dismissed later. Scene loads and unloads are wrapped in UniRx
 * observables that fade a black panel out, run the Unity async operation, then fade back in. UI
 * input stays blocked through FadeScreenProtect until the sequence completes or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.Games;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JALRERA.Manager
{
    /// <summary>
    /// Every static member reads the inherited instance field or Instance property, so these calls
    /// need a UIManager to exist before they are used; the serialized fields are set in the
    /// inspector.
    /// </summary>
    public class UIManager : SingletonMonoBehaviour<UIManager>
    {
        [SerializeField] private Header _header;

        [SerializeField] private Footer _footer;

        #region RootUI

        [Header("Default -------------------")]
        [SerializeField] private EventSystem _eventSystem;
        [SerializeField] private Camera _defaultCamera;
        [SerializeField] private Canvas _menuUiCanvas;
        [SerializeField] private Camera _particleCamera;
        [SerializeField] private Canvas _systemUiCanvas;

        /// <summary>
        /// Not serialized: this field and the two below are filled on first read by
        /// MenuUiRaycaster, MenuUiRectTransform and SystemUiRectTransform, which look them up on
        /// the canvases and cache them.
        /// </summary>
        private GraphicRaycaster _menuUiRaycaster;
        private RectTransform _menuUiRectTransform;
        private RectTransform _systemUiRectTransform;

        /// <summary>
        /// Dark backdrop that parents the clones PickupUI makes when onBlack is true; ResetPickupUI
        /// removes its children and hides it again.
        /// </summary>
        [SerializeField] private RectTransform _pickupPanel;
        
        /// <summary>
        /// Pointer image that PickupUI places above or below the highlighted element; its world z
        /// is also given to each clone so both sit at the same depth.
        /// </summary>
        [SerializeField] private RectTransform _imgHandArrow;
        
        #endregion
        
        #region Menu
        
        //메뉴 인덱스를 보유하여 관리함.
        //각 메뉴의 인덱스 값을 지정해주고 사용자에게 페이지가 표시되는 페이지의 변화를 이 값의  값 변화로 측정합니다.
        //이렇게 관리하는 이유는 메뉴에 진입할 때 해당 인덱스의 값을 스트림을 사용하여 받아 후 각 페이지에서 구현된 로직을 수행하게 하기 위함입니다
        public enum Menu
        {
            Home,
            HellEntrance,
            HellTalk,
            HellTalkReflection,
            Casino,
            Gacha,
            Shop,
        }

        /// <summary>
        /// Being static, it is shared by every scene and outlives any single UIManager; it starts
        /// at Home and subscribers receive each later value.
        /// </summary>
        public static readonly ReactiveProperty<Menu> MenuIndexProperty = new ReactiveProperty<Menu>(Menu.Home);

        /// <summary>
        /// Names the home menu buttons pass to HomeScene.OnClickMenu; Home and TapGame are also
        /// scene names.
        /// </summary>
        public static class Scene
        {
            public const string Home = "Home";
            public const string TapGame = "TapGame";
            public const string Prologue = "Prologue";
            public const string Item = "Item";
            public const string Credit = "Credit";
            public const string Character = "Character";
            public const string Sammons = "Sammons";
            public const string Area = "Area";
            public const string Shop = "Shop";
            public const string MenuList = "MenuList";
            public const string ShowInterstitialAd = "ShowInterstitialAd";
            public const string Hell = "Hell";
            public const string Casino = "Casino";
            public const string Gacha = "Gacha";
            public const string Introduction = "Introduction";
        }
        
        #endregion

        #region Dialog

        [Header("Dialog --------------------")]
        [SerializeField] private List<Dialog> _dialogContainer;

        #endregion
        
        #region WebView

        [Header("WebView -------------------")]

        [SerializeField] private GameObject _webViewPanelPrefab;

        [SerializeField] private List<WebViewPanel> _panelContainer;

        #endregion

        #region Transition
        
        [Header("Transitions ---------------")]
        
        [SerializeField] private RectTransform _transitionParent;
        [SerializeField] private RawImage _blackFadePanel;
        
        /// <summary>
        /// Seconds for one fade half; FadeInOutAnimationAsObservable adds a 0.5 s hold between its
        /// two halves, so that sequence takes about one second.
        /// </summary>
        private const float FadeDuration = 0.25f;

        #endregion

        public GameObject SampleFotterAD;

        //피킹 업 된 버튼+ID 패널의 그 외 버튼 임시 비활성화를 위해 사용됨
        private static List<Button> enabledButtons = new List<Button>();
        
        #region Properties

        public static Header Header
        {
            get { return instance._header; }
        }
        
        public static Footer Footer
        {
            get { return instance._footer; }
        }

        /// <summary>
        /// Turning the EventSystem off stops all UI input; FadeScreenProtect and
        /// RollbackInitializeScene switch it around transitions.
        /// </summary>
        public static bool EventSystemEnable
        {
            get { return instance._eventSystem.enabled; }
            set { instance._eventSystem.enabled = value; }
        }

        #region RootUI Properties

        public static Camera DefaultCamera
        {
            get { return instance._defaultCamera; }
        }

        public static Camera ParticleCamera
        {
            get { return instance._particleCamera; }
        }

        public static Canvas MenuUiCanvas
        {
            get { return instance._menuUiCanvas; }
        }

        /// <summary>
        /// The raycaster is fetched from the menu canvas on first read and reused afterwards; the
        /// two RectTransform properties below work the same way.
        /// </summary>
        public static GraphicRaycaster MenuUiRaycaster
        {
            get
            {
                return instance._menuUiRaycaster
                       ?? (instance._menuUiRaycaster = instance._menuUiCanvas.GetComponent<GraphicRaycaster>());
            }
        }

        public static RectTransform MenuUiRectTransform
        {
            get
            {
                return instance._menuUiRectTransform
                       ?? (instance._menuUiRectTransform = MenuUiCanvas.GetComponent<RectTransform>());
            }
        }

        public static Canvas SystemUiCanvas
        {
            get { return instance._systemUiCanvas; }
        }

        public static RectTransform SystemUiRectTransform
        {
            get
            {
                return instance._systemUiRectTransform
                       ?? (instance._systemUiRectTransform = SystemUiCanvas.GetComponent<RectTransform>());
            }
        }

        #endregion

        #endregion

        #region PickupUI
        
        /// <summary>
        /// UI 피킹업(하이라이트) 적용 함수
        /// </summary>
        /// <param name="target">대상 UI</param>
        /// <param name="onBlack">검정 바탕에 복제본 생성</param>
        /// <param name="isEnable">버튼이 Enable 여부</param>
        /// <param name="isTop">true: 상단에 손가락 표시 false 하단 손가락 표시</param>
        /// <returns>onBlack이면 pickupPanel의 하위요소로 생성된 복제본, 아니면 대상 자체를 반환</returns>
        public static T PickupUI<T>(T target, bool onBlack = true, bool isEnable = true, bool isTop = true) where T : MonoBehaviour
        {
            // The panel is switched on before the branch; the non-black path below turns it off
            // again, because no clone is placed on it there.
            instance._pickupPanel.gameObject.SetActive(true);
            // With onBlack a copy is made and the original stays as it is; without it, target
            // itself is highlighted and all other buttons are disabled instead.
            T clone = onBlack ? Instantiate(target) : target;

            Button btnPickup = clone.GetComponent<Button>();
            RectTransform rctTarget = clone.GetComponent<RectTransform>();

            if (onBlack)
            {
                instance._pickupPanel.gameObject.SetActive(true);
                // Parent the clone to the panel, reset its scale and centre its pivot, and copy
                // the target's sizeDelta so it keeps the original's size.
                rctTarget.SetParent(instance._pickupPanel);
                rctTarget.localScale = Vector3.one;
                rctTarget.pivot = Vector2.one * .5f;
                rctTarget.sizeDelta = target.GetComponent<RectTransform>().sizeDelta;
                // The clone takes the target's world position but the hand arrow's z.
                Vector3 position = target.transform.position;
                position.z = instance._imgHandArrow.transform.position.z;
                clone.transform.position = position;
                clone.gameObject.ChangeLayer("PickupUI");

                // isEnable only affects clones: their Button is turned off so they show but cannot
                // be clicked. The non-black path ignores isEnable.
                if (!isEnable && btnPickup != null)
                {
                    btnPickup.enabled = false;
                }
            }
            else
            {
                instance._pickupPanel.gameObject.SetActive(false);
                //다른 버튼들 Enable 된놈 검색하여 임시 비활성화 후 Enabled 리스트에 추가
                // Those an earlier pickup stored and no reset restored yet are kept, less any
                // destroyed since.
                enabledButtons.RemoveAll((Button button) => button == null);
                // Union drops duplicates, so a button that is already stored appears only once;
                // FindObjectsOfType only returns active objects, so inactive buttons are never
                // stored or changed.
                enabledButtons = enabledButtons.Union(FindObjectsOfType<Button>().ToList()
                    .FindAll((Button button) => button.enabled == true)).ToList();
                // Each stored button is disabled except btnPickup, which stays enabled when target
                // has a Button. If target has no Button, all are disabled. btnPickup is in the
                // list if it was enabled, so a reset re-enables it too.
                enabledButtons.ForEach((Button button)=>
                {
                    if (btnPickup != null)
                    {
                        button.enabled = button == btnPickup; 
                    }
                    else
                    {
                        button.enabled = false;
                    }
                });
            }
            
            // The arrow starts at the clone's pivot, which is its centre for a clone made on
            // black. Its y then moves by half the target height plus half the arrow height, up
            // when isTop and down otherwise: heights 100 and 60 give +80 or -80. A y scale of -1
            // flips the arrow for the lower placement, and z is zeroed.
            instance._imgHandArrow.gameObject.SetActive(true);
            instance._imgHandArrow.transform.position = clone.transform.position;
            Vector3 localPosition = instance._imgHandArrow.transform.localPosition;
            instance._imgHandArrow.localScale = new Vector3(1, isTop ? 1 : -1 , 1);
            localPosition.y += rctTarget.rect.height / 2 * (isTop ? 1 : -1);
            localPosition.y += instance._imgHandArrow.rect.height / 2 *(isTop ? 1 : -1);
            localPosition.z = 0;
            instance._imgHandArrow.transform.localPosition = localPosition;
           
            return clone;
        }

        /// <summary>
        /// 버튼 피킹업
        /// </summary>
        /// <param name="buttonName">버튼 이름</param>
        /// <param name="onBlack">검정 바탕에 버튼 생성</param>
        /// <param name="isEnable">버튼이 Enable 여부</param>
        /// <param name="isTop">true: 상단에 손가락 표시 false 하단 손가락 표시</param>
        /// <returns></returns>
        public static Button PickupButton(string buttonName, bool onBlack = true, bool isEnable = true, bool isTop = true)
        {
            // GameObject.Find looks up an active object by name, and that object must carry a
            // Button.
            return PickupUI(GameObject.Find(buttonName).GetComponent<Button>(), onBlack, isEnable, isTop);
        }
        
        /// <summary>
        /// PickupPanel안의 항목 초기화 
        /// </summary>
        public static void ResetPickupUI()
        {
            // UI Hand Cursor Inactivate
            instance._imgHandArrow.gameObject.SetActive(false);

            // Re-enables every button a non-black pickup turned off. The null check skips buttons
            // destroyed since then, and clearing the list lets the next pickup start from the
            // current state.
            if (enabledButtons.Count > 0)
            {
                enabledButtons.ForEach((Button button) =>
                {
                    if (button != null) button.enabled = true;
                });
                enabledButtons.Clear();
            }

            // The clones only live under the panel, so removing its children discards them. This
            // is skipped when the panel is already hidden, as after a non-black pickup.
            if (instance._pickupPanel.gameObject.activeSelf)
            {
                instance._pickupPanel.RemoveChildrens();
                instance._pickupPanel.gameObject.SetActive(false);
            }
        }

        #endregion
        
        #region Dialog

        /// <summary>
        /// True while at least one dialog added by ShowDialog has not been dismissed.
        /// </summary>
        public static bool IsDialogShown
        {
            get { return instance._dialogContainer.Count > 0; }
        }

        /// <summary>
        /// A zero sizeDelta makes a dialog anchored to stretch fill its parent exactly. Adding to
        /// the list in call order is what makes LastDialog return the newest one.
        /// </summary>
        public static void ShowDialog(Dialog dialog = null)
        {
            dialog.SetParent(SystemUiRectTransform);
            dialog.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            instance._dialogContainer.Add(dialog);
            
        }

        /// <summary>
        /// With a dialog, only that one is removed from the list and its GameObject destroyed. With
        /// null, dialogs are dismissed newest first until none is left; three open dialogs are
        /// destroyed in reverse order of showing.
        /// </summary>
        public static void DismissDialog(Dialog dialog = null)
        {
            if (dialog != null)
            {
                instance._dialogContainer.Remove(dialog);
                DestroyObject(dialog.gameObject);
            }
            else
            {
                while (IsDialogShown)
                {
                    DismissDialog(LastDialog());
                }
            }
        }

        /// <summary>
        /// Newest dialog still shown, or null when the list is empty.
        /// </summary>
        public static Dialog LastDialog()
        {
            if (IsDialogShown)
            {
                return instance._dialogContainer.Last();
            }

            return null;
        }

        #endregion
        
        #region WebView

        private static bool IsWebViewShown
        {
            get { return instance._panelContainer.Count > 0; }
        }

        public static void ShowWebView(WebViewPanel panel = null)
        {
            panel.SetParent(SystemUiRectTransform);
            panel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            instance._panelContainer.Add(panel);
        }

        /// <summary>
        /// Does nothing when no panel is tracked; otherwise drops panel from the list and destroys
        /// its GameObject.
        /// </summary>
        public static void DismissWebView(WebViewPanel panel)
        {
            if (IsWebViewShown)
            {
                instance._panelContainer.Remove(panel);
                DestroyObject(panel.gameObject);
            }
        }

        #endregion

        #region Transitions
        
        #region Properties

        private static Color FadePanelColor
        {
            get { return Instance._blackFadePanel.color; }
            set { Instance._blackFadePanel.color = value; }
        }

        private static int LoadedSceneCount
        {
            get
            {
                return SceneManager.sceneCount;
            }
        }

        /// <summary>
        /// get returns the active scene's name, or null when no scene is loaded; set makes the
        /// loaded scene with that name the active one.
        /// </summary>
        public static string CurrentSceneName
        {
            get { return LoadedSceneCount > 0 ? SceneManager.GetActiveScene().name : null; }
            set { SceneManager.SetActiveScene(SceneManager.GetSceneByName(value)); }
        }
        
        /// <summary>
        /// Write-only switch. true turns UI input off and shows the transition overlay; false turns
        /// input back on and hides the overlay.
        /// </summary>
        private static bool FadeScreenProtect
        {
            set
            {
                EventSystemEnable = !value;
                Instance._transitionParent.gameObject.SetActive(value);
            }
        }

        #endregion
        
        public static bool IsLoadedScene(string sceneName)
        {
            return SceneManager.GetSceneByName(sceneName).isLoaded;
        }

        /// <summary>
        /// true fades the screen to black and false fades from black to clear. Each frame subtracts
        /// deltaTime from the remaining time and sets alpha to the elapsed fraction going out or
        /// the remaining fraction coming in: with 0.1 s of 0.25 left, alpha is 0.6 going out and
        /// 0.4 coming in. Once the remaining time is below zero the frames stop, the colour snaps
        /// to pure black or clear, and one Unit is emitted before completion.
        /// </summary>
        private static IObservable<Unit> FadeAnimationAsObservable(bool isOutAnimate)
        {
            return Observable.Create<Unit>(observer =>
            {
                float duration = FadeDuration;
                
                // Both start colours have black RGB, so only alpha changes during the fade.
                FadePanelColor = isOutAnimate ? Color.clear : Color.black;
                
                return Observable.EveryUpdate()
                    .TakeWhile(_ => 0.0f <= duration)
                    .Select(_ => FadePanelColor)
                    .Subscribe(
                        color =>
                        {
                            duration -= Time.deltaTime;
                            
                            color.a = isOutAnimate ? 1.0f - duration / FadeDuration : duration / FadeDuration;
                            
                            FadePanelColor = color;
                        }, () =>
                        {
                            FadePanelColor = isOutAnimate ? Color.black : Color.clear;
                            
                            observer.OnNext(Unit.Default);
                            observer.OnCompleted();
                        });
            });
        }

        /// <summary>
        /// Emits true once the screen is fully black, after the fade out and a 0.5 s hold, so the
        /// caller can swap content behind it. It then emits false after fading back in and
        /// completes. Input stays blocked the whole time.
        /// </summary>
        public static IObservable<bool> FadeInOutAnimationAsObservable()
        {
            return Observable.Create<bool>(observer =>
            {
                FadeScreenProtect = true;
                return FadeAnimationAsObservable(true).Delay(TimeSpan.FromSeconds(0.5f))
                    .DoOnCompleted(() =>
                    {
                        observer.OnNext(true);
                        FadeAnimationAsObservable(false).DoOnCompleted(() =>
                            {   
                                FadeScreenProtect = false;
                                observer.OnNext(false);
                                observer.OnCompleted();
                            })
                            .Subscribe();
                    })
                    .Subscribe();
            } );
        }
        
        /// <summary>
        /// With isAdding the scene loads additively and becomes the active scene when done; an
        /// additive target that is already loaded gives an empty sequence that completes at once
        /// without a value. Without isAdding it loads in Single mode, replacing loaded scenes, and
        /// the loaded check is skipped. Only a finished operation passes the isDone guard, and it
        /// emits one Unit.
        /// </summary>
        public static IObservable<Unit> LoadSceneAsObservable(string sceneName, bool isAdding = true)
        {
            if (isAdding && IsLoadedScene(sceneName))
            {
                Debug.Log("Already Loaded: " + sceneName);
                return Observable.Empty<Unit>();
            }
            
            return Observable.Create<Unit>(observer =>
                SceneManager.LoadSceneAsync(sceneName, isAdding ? LoadSceneMode.Additive : LoadSceneMode.Single)
                    .AsObservable()
                    .Subscribe(operation =>
                    {
                        if (!operation.isDone)
                        {
                            return;
                        }

                        if (isAdding)
                        {
                            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
                        }
                        
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    }));
        }
        
        /// <summary>
        /// Fade out, load, then fade in. Delay starts the load right after the fade out but holds
        /// its result for delay seconds, which keeps the screen black longer. LastOrDefault reduces
        /// the chain to one value so the completion handler runs once. An additive target that is
        /// already loaded returns one Unit at once with no fade, unlike LoadSceneAsObservable,
        /// which emits nothing.
        /// </summary>
        public static IObservable<Unit> LoadSceneAnimateAsObservable(string sceneName, bool isAdding = true, float delay = 0.0f)
        {
            if (isAdding && IsLoadedScene(sceneName))
            {
                Debug.Log("Already Loaded: " + sceneName);
                return Observable.ReturnUnit();
            }
        
            return Observable.Create<Unit>(observer =>  {
    
                FadeScreenProtect = true;
                return FadeAnimationAsObservable(true)
                    .Concat(Observable.Delay(LoadSceneAsObservable(sceneName, isAdding), TimeSpan.FromSeconds(delay)))
                    .Concat(FadeAnimationAsObservable(false))
                    .LastOrDefault()
                    .DoOnError(exception =>
                    {
                        FadeScreenProtect = false;
                        exception.DebugLog();
                        observer.OnError(exception);
        
                    })
                    .DoOnCompleted(() =>
                    {
                        FadeScreenProtect = false;
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    })
                    .Subscribe();
            });
        }
        
        public static IObservable<Unit> UnloadSceneAnimateAsObservable(string sceneName = "", float delay = 0.0f)
        {
            return Observable.Create<Unit>(observer =>
            {
                // An empty or null sceneName unloads the scene that is active when the observable
                // is subscribed. A scene that is not loaded still gets the full fade, because the
                // unload step then completes empty.
                string unloadSceneName = string.IsNullOrEmpty(sceneName) ? CurrentSceneName : sceneName;
                FadeScreenProtect = true;
                return FadeAnimationAsObservable(true)
                    .Concat(Observable.Delay(UnloadSceneAsObservable(unloadSceneName), TimeSpan.FromSeconds(delay)))
                    .Concat(FadeAnimationAsObservable(false))
                    .LastOrDefault()
                    .DoOnError(exception =>
                    {
                        FadeScreenProtect = false;
                        exception.DebugLog();
                        observer.OnError(exception);
                    })
                    .DoOnCompleted(() =>
                    {
                        FadeScreenProtect = false;
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    })
                    .Subscribe().AddTo(instance);
            });
        }

        /// <summary>
        /// A scene that is not loaded gives an empty sequence that completes at once. After a
        /// finished unload, the scene that is now active is looked up by name and set active again
        /// if it is loaded, and then one Unit is emitted.
        /// </summary>
        public static IObservable<Unit> UnloadSceneAsObservable(string sceneName)
        {
            if (!IsLoadedScene(sceneName))
            {
                Debug.Log("Already Unloaded: " + sceneName);
                return Observable.Empty<Unit>();
            }
            
            return Observable.Create<Unit>(observer =>
                SceneManager.UnloadSceneAsync(sceneName)
                    .AsObservable()
                    .Subscribe(operation =>
                    {
                        if (!operation.isDone)
                        {
                            return;
                        }

                        if (SceneManager.sceneCount > 0)
                        {
                            UnityEngine.SceneManagement.Scene currentScene = SceneManager.GetSceneByName(CurrentSceneName);

                            if (currentScene.isLoaded)
                            {
                                SceneManager.SetActiveScene(currentScene);
                            }
                        }

                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    }));
        }
        
        /// <summary>
        /// Moves to the scene named Loadings in Single mode and waits for
        /// Resources.UnloadUnusedAssets to finish. UnloadUnusedAssets is started when the chain is
        /// built at subscription. It then runs a full collection and loads sceneName in Single
        /// mode, passing that load's result, completion or error to the caller.
        /// </summary>
        public static IObservable<Unit> CleanLoadSceneAsObservable(string sceneName)
        {
            return Observable.Create<Unit>(observer => 
                LoadSceneAnimateAsObservable("Loadings", false)
                    .SelectMany(Resources.UnloadUnusedAssets().AsObservable().LastOrDefault())
                    .DoOnError(exception =>
                    {
                        exception.DebugLog();
                        observer.OnError(exception);
                    })
                    .DoOnCompleted(() =>
                    {
                        // Collect, wait for finalizers, then collect again, so objects freed only
                        // once their finalizers have run are reclaimed in the second pass.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();

                        LoadSceneAnimateAsObservable(sceneName, false)
                            .Subscribe(observer);
                    })
                    .Subscribe());
        }
        /// <summary>
        /// These resets run at once when the method is called, not on subscription. They clear the
        /// pickup, hide the header and footer ad, empty the menu canvas, block input and dismiss
        /// all dialogs. Input is turned back on when the clean load to Initialize emits.
        /// </summary>
        public static IObservable<Unit> RollbackInitializeScene()
        {
            ResetPickupUI();
            Header.gameObject.SetActive(false);
            ShowFooterArea(false);
            MenuUiRectTransform.RemoveChildrens();
            EventSystemEnable = false;
            DismissDialog();
            
            return CleanLoadSceneAsObservable("Initialize")
                .Do(_ => EventSystemEnable = true);
        }

        private void Start()
        {
            // The transition overlay starts hidden; FadeScreenProtect shows it only while a fade
            // runs.
            _transitionParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Toggles only the SampleFotterAD object; calling with no argument shows it.
        /// </summary>
        public static void ShowFooterArea(bool isShow = true)
        {
            instance.SampleFotterAD.gameObject.SetActive(isShow);
        }
        #endregion
    }
}
