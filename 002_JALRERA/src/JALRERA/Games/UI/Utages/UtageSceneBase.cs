/*
 * Base view for screens that play an Utage scenario. Opening a scene closes every other such view,
 * records the start label and opens this view. On open it registers engine listeners and starts a
 * coroutine that waits for boot loading, starts the game at that label and marks the view
 * initialised. After that, each frame shows a loading indicator while the engine loads and closes
 * the view when the scenario ends. WaitMessageCode holds scenario commands and
 * WaitReleaseAsObservable releases them, the two sharing the IsCommandWaiting flag.
 */
using System;
using UniRx;
using UnityEngine;
using Utage;
using Debug = UnityEngine.Debug;

namespace JALRERA.Games.UI.Utages
{
    public class UtageSceneBase : UguiView
    {
        [Header("Utage")]
        [SerializeField]
        private AdvEngine _engine;

        protected bool IsInit;
        protected Subject<AdvScenarioPlayer> OnEndScenarioSubject = new Subject<AdvScenarioPlayer>();
        protected string ScenarioLabel;
        protected string MessageCode;
        protected IDisposable _loopDisposable;
        protected CompositeDisposable TutorialDisposable = new CompositeDisposable();
        protected bool IsCommandWaiting = false;

        protected AdvEngine Engine
        {
            // Uses the serialized engine if one is assigned, otherwise finds one in the scene and
            // keeps it.
            get { return _engine ?? (_engine = UnityEngine.Object.FindObjectOfType<AdvEngine>()); }
        }

        /// <summary>
        /// Each camera is found by its root name and then by a child of the same name under that
        /// root.
        /// </summary>
        protected Camera SpriteCamera
        {
            get { return Engine.CameraManager.FindCameraRoot("SpriteCamera").transform.Find("SpriteCamera").GetComponent<Camera>(); }
        }

        protected Camera UiCamera
        {
            get { return Engine.CameraManager.FindCameraRoot("UICamera").transform.Find("UICamera").GetComponent<Camera>(); }
        }

        protected bool IsBackgroundEscape
        {
            // True lifts the UI and sprite cameras to depth 101 and 100 and disables the menu
            // raycaster. False sets them back to 0.5 and 0 and re-enables it. There is no getter.
            set
            {
                JALRERA.Manager.UIManager.MenuUiRaycaster.enabled = !value;
                UiCamera.depth = (value) ? 101 : 0.5f;
                SpriteCamera.depth = (value) ? 100 : 0;
            }
        }

        public void OpenSceneName(string sceneName)
        {
            // Every other UtageSceneBase in the scene is closed before this one opens.
            UnityEngine.Object.FindObjectsOfType<UtageSceneBase>().ToObservable()
                .Where(scene => scene != this)
                .Subscribe(scene =>
                {
                    scene.Close();
                });
            ClearBootData();
            ScenarioLabel = sceneName;
            Open();
        }

        public void OpenMessage(string messageCode = "Default")
        {
            // The parameter is written when either the cached code or the engine's parameter
            // differs, so a parameter changed elsewhere is written back even when the cache
            // matches.
            if (MessageCode != messageCode || Engine.Param.GetParameterString("MessageCode") != messageCode)
            {
                Engine.Param.SetParameter("MessageCode", messageCode);
                MessageCode = messageCode;
            }
        }

        protected virtual void OnOpen()
        {
            // These three listeners are removed again in OnClose.
            Engine.ScenarioPlayer.OnEndScenario.AddListener(OnEndScenario);

            Engine.Page.OnBeginText.AddListener(OnPageBeginText);
            Engine.Page.OnEndText.AddListener(OnPageEndText);

            // Capture textures are cleared unless the save manager uses save points.
            if (Engine.SaveManager.Type != AdvSaveManager.SaveType.SavePoint)
            {
                Engine.SaveManager.ClearCaptureTexture();
            }

            StartCoroutine(CoWaitOpen());
        }

        private void OnPageBeginText(AdvPage page)
        {
            // Text start turns off this view's raycast blocking, and OnPageEndText turns it back
            // on.
            CanvasGroup.blocksRaycasts = false;
        }

        private void OnPageEndText(AdvPage page)
        {
            CanvasGroup.blocksRaycasts = true;
        }

        protected System.Collections.IEnumerator CoWaitOpen()
        {
            // ロード中はポーズ
            while (Engine.IsWaitBootLoading)
                yield return null;

            // The game starts only after boot loading ends. ClearBootData runs before IsInit is
            // set, so an override resets its state before the view counts as initialised.
            Engine.StartGame(ScenarioLabel);
            ClearBootData();
            Engine.Config.IsSkip = false;
            IsInit = true;

            // DevilName is set from the current character's Spell after the game has started, and
            // with no current character it is left as it was.
            if (Characters.CurrentRow() != null)
                Engine.Param.SetParameterString("DevilName", Characters.CurrentRow().Spell);
        }

        protected virtual void Update()
        {
            // Nothing runs until CoWaitOpen has started the game.
            if (!IsInit) return;

            if (SystemUi.GetInstance())
            {
                if (Engine.IsLoading)
                {
                    SystemUi.GetInstance().StartIndicator(this);
                }
                else
                {
                    SystemUi.GetInstance().StopIndicator(this);
                }
            }

            // シナリオが終わったら、チュートリアルシーン終了
            if (Engine.IsEndScenario)
            {
                Close();
            }
        }

        protected virtual void ClearBootData()
        {
            IsInit = false;
        }

        protected virtual void OnBeginClose()
        {
            if (_loopDisposable != null)
            {
                _loopDisposable.Dispose();
                _loopDisposable = null;
            }
        }

        protected virtual void OnClose()
        {
            Engine.ScenarioPlayer.OnEndScenario.RemoveListener(OnEndScenario);
            Engine.Page.OnBeginText.RemoveListener(OnPageBeginText);
            Engine.Page.OnEndText.RemoveListener(OnPageEndText);

            // A disposed CompositeDisposable disposes anything added to it at once, so a new one
            // is made while the tutorial is incomplete.
            if (!TutorialDisposable.IsDisposed)
                TutorialDisposable.Dispose();
            // 白紙化対策 チュートリアルが完了してない場合は再生成する
            if (!JALRERA.Manager.TutorialManager.IsCompleted && TutorialDisposable.IsDisposed)
                TutorialDisposable = new CompositeDisposable();
        }

        protected virtual void OnEndScenario(AdvScenarioPlayer player)
        {
            // 終了イベントを飛ばす
            if (OnEndScenarioSubject != null)
            {
                // The subject completes after its first end event, so later scenario ends reach no
                // subscriber.
                OnEndScenarioSubject.OnNext(player);
                OnEndScenarioSubject.OnCompleted();
            }
        }

        protected virtual void WaitMessageCode(AdvCommandSendMessageByName command)
        {
            // Sets the command to wait and polls every 0.1 seconds. Once IsCommandWaiting turns
            // false the stream ends, the command is released and OnWaitMessageCompleted runs.
            // OnWaitMessageStart runs on subscribe, and AddTo ties the loop to this view's
            // GameObject.
            IsCommandWaiting = command.IsWait = true;
            _loopDisposable = Observable.Interval(TimeSpan.FromSeconds(0.1f))
                .DoOnSubscribe(OnWaitMessageStart)
                .TakeWhile(_ => IsCommandWaiting)
                .DoOnCompleted(() =>
                {
                    command.IsWait = false;
                    OnWaitMessageCompleted();
                })
                .Subscribe()
                .AddTo(this);
        }

        protected virtual void OnWaitMessageCompleted()
        {
        }

        protected virtual void OnWaitMessageStart()
        {
        }

        public IObservable<Unit> WaitReleaseAsObservable()
        {
            // If nothing is waiting yet, this polls every 0.1 seconds until a wait starts. It then
            // clears the flag, so the waiting loop releases its command on its next tick. This
            // only happens if the returned stream is subscribed.
            if (!IsCommandWaiting) return Observable.Interval(TimeSpan.FromSeconds(0.1f)).TakeWhile(_ => !IsCommandWaiting).AsUnitObservable().DoOnCompleted(() => IsCommandWaiting = false);

            // When a command is already waiting, the flag is cleared at once and an empty stream
            // is returned.
            IsCommandWaiting = false;
            return Observable.Empty<Unit>();
        }
    }
}
