/*
 * Runs the "Hell" talk scene on a Utage scenario engine, with GameStateProperty acting as a state
 * machine that is fed by menu and button input and by OnWaitMessageStart each time the engine
 * stops at a message. OnOpen waits for boot loading, starts the scenario and moves to Greeting.
 * From there each menu choice counts up, resolves through StatusValueUpdateAsObservable and
 * returns to Wait via FaceReset. When the talk limit is reached, the scene either offers the next
 * story episode or finishes. Results are read back from engine parameters and accumulated in
 * _updateScenario, which LoadHomeSceneAsObservable sends to the API before returning home.
 * OpenReflection takes a separate path that replays a chosen chapter through
 * ReflectionDataProperty.
 */
using Live2D.Cubism.Core;
using PrimeFramework.Semantic;
using JALRERA.Games.UI.Utages.HellTalk;
using JALRERA.Manager;
using JALRERA.Utility;
using System;
using System.Diagnostics;
using System.Linq;
using TMPro;
using UniRx;
using UniRx.Diagnostics;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utage;
using Random=System.Random;
using Debug=UnityEngine.Debug;

namespace JALRERA.Games.UI.Utages
{
    /// <summary>
    /// Builds on UtageSceneBase and uses its Engine, ScenarioLabel, IsCommandWaiting, IsInit,
    /// OpenSceneName, OpenMessage, Close and TutorialDisposable members.
    /// </summary>
    public class UtageHellTalk : UtageSceneBase
    {
        /// <summary>
        /// Names the chapter to replay in reflection mode. The subscriber in Start copies Chapter,
        /// StartEP and IsPremium into engine parameters and looks up DevilName from CharaID.
        /// </summary>
        [Serializable]
        public class ReflectionData
        {
            public int CharaID;
            public int Chapter;
            public int StartEP;
            public bool IsPremium;

            /// <summary>
            /// StartEP defaults to 1 and IsPremium to false, so callers only have to give the
            /// character and the chapter.
            /// </summary>
            public ReflectionData(int charaID, int chapter, int startEP = 1, bool isPremium = false)
            {
                this.CharaID = charaID;
                this.Chapter = chapter;
                this.StartEP = startEP;
                this.IsPremium = isPremium;
            }
        }

        /// <summary>
        /// Alpha and interactable on this group hide the talk UI during story and reflection;
        /// OpenScene, Greeting and Finish restore them.
        /// </summary>
        [Header("GameUI")]
        [SerializeField]
        CanvasGroup _talkUiCanvasGroup; // 全体のCanvasGroup
        [SerializeField]
        HeartGauge _heartGauge;
        [SerializeField]
        HellTalk.TalkCounter _talkCounter;
        [SerializeField]
        HellTalk.TalkMenu _talkMenu;
        [SerializeField]
        Animator _animePresents;

        [Header("Story")]
        [SerializeField]
        GameObject _frameStoryStart;
        [SerializeField]
        TextMeshProUGUI _txtStoryValue;
        [SerializeField]
        Button _btnStoryStart;
        [SerializeField]
        GameObject _frameStoryBackground;

        [Header("DEBUG")]
        [SerializeField]
        TalkDebug _talkDebug;

        [Header("Reflection")]
        [SerializeField]
        HellTalk.TalkReflection _talkReflection;

        /// <summary>
        /// Public entry for reflection data. The subscriber ignores any value that arrives while
        /// the state is not Reflection, so OnWaitMessageStart re-fires the stored value once the
        /// state switches.
        /// </summary>
        public readonly ReactiveProperty<ReflectionData> ReflectionDataProperty = new ReactiveProperty<ReflectionData>();

        /// <summary>
        /// Set in the Scenario state when the episode being played is 10. It selects the Story BGM,
        /// enlarges the background and gates the movie ad after the story.
        /// </summary>
        private bool _isStoryRelease;
        private int _orderedMoney = 0;

        /// <summary>
        /// Starts at Initialize. The subscriber filters with DistinctUntilChanged, so pushing the
        /// current state again, even with force notify, does not rerun its handler.
        /// </summary>
        private readonly ReactiveProperty<GameState> GameStateProperty = new ReactiveProperty<GameState>(GameState.Initialize);

        /// <summary>
        /// Holds the server update for the session: OpenScene creates it, choices add Money, Love,
        /// Point, Profiles and UseItems, and the Scenario state refreshes its Scenario level.
        /// </summary>
        public _SQ.Scripts.Api.Scenario.UpdateScenario _updateScenario;

        private AdvCommandSendMessageByName _command;

        /// <summary>
        /// Member names are matched against menu strings by Enum.Parse and are written as the
        /// "MessageCode" parameter in "G" format, so renaming a member changes the string the
        /// scenario receives.
        /// </summary>
        enum GameState
        {
            Initialize, // 初期化
            Wait, // 通常会話
            Greeting, // 対話のオープニング演出（消化された会話数に応じた演出の出し分け）
            FaceReset, // 挨拶が終わりｻｲﾄｳﾞ選択画面へ（顔の表情を戻す）

            Questions, // 質問
            Talkings, // 会話
            Spirits, // ｻｲﾄｳﾞ
            Presents, // プレゼント
            PurchasePremium, // プレミアム会話閲覧用一時停止フラグ

            Scenario, // ストーリー演出
            Reflection, // ストーリー描いた後の回想(感想戦、振り返り)

            Finish, // 対話のエンディング演出（消化された会話数に応じた演出の出し分け）
            Tutorial, // チュートリアル専用
        }

        /// <summary> ホーム画面遷移(ステータス更新 > 画面遷移 > ホーム照らし) </summary>
        IObservable<Unit> LoadHomeSceneAsObservable()
        {
            // The BGM change and the tutorial step run as soon as this method is called. The API
            // update only runs when the result is subscribed.
            SoundManager.PlayBGM("Home");
            // Leaving the Hell tutorial step moves the tutorial on to HomeShop.
            if (TutorialManager.CurrentEqual(TutorialManager.Index.Hell))
            {
                TutorialManager.CurrentIndex = TutorialManager.Index.HomeShop;
            }

            // Authenticates, then sends _updateScenario. Footer, menu and particle camera are
            // restored only after that call completes.
            return ApiManager.AuthAsObservable
                .SelectMany(api => api.Scenario.UpdateScenarioAsObservable(_updateScenario))
                .DoOnCompleted(() =>
                {
                    UIManager.ParticleCamera.enabled = true;
                    UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home); // 開幕時点で選択してて選択フラグを認知させるためにforce
                    UIManager.Footer.gameObject.SetActive(true);
                });
        }

        /// <summary>
        /// Normal entry with label "Hell". It builds a fresh _updateScenario from the current
        /// character ID and ScenarioLevel, and hides reflection UI that an earlier reflection open
        /// may have left visible.
        /// </summary>
        public void OpenScene()
        {
            // シーンオープン
            OpenSceneName("Hell");

            // 更新用ﾊﾟﾗﾒｰﾀ
            _updateScenario = new _SQ.Scripts.Api.Scenario.UpdateScenario(Characters.CurrentRow().ID, Characters.CurrentData().ScenarioLevel);

            // UIもとに戻す
            _talkReflection.gameObject.SetActive(false);
            _talkUiCanvasGroup.alpha = 1f;
            _talkUiCanvasGroup.interactable = true;
            _talkUiCanvasGroup.gameObject.SetActive(true);
        }

        /// <summary>
        /// Reflection entry with label "HellReflection". The data pushed here is dropped by the
        /// subscriber because the state is not yet Reflection; OnWaitMessageStart replays it later
        /// with CurrentForceNotify.
        /// </summary>
        public void OpenReflection(ReflectionData data)
        {
            // シーンオープン
            OpenSceneName("HellReflection");
            ReflectionDataProperty.SetValueAndForceNotify(data);
        }

        /// <summary>
        /// Called when the engine waits at a message. The current state decides what happens next.
        /// </summary>
        protected override void OnWaitMessageStart()
        {
            base.OnWaitMessageStart();

            switch (GameStateProperty.Value)
            {
                case GameState.Greeting:
                    // For the reflection label, the first wait switches to Reflection first and
                    // then re-notifies the stored data, so the Reflection guard in the Start
                    // subscriber now lets it through.
                    if (ScenarioLabel.Equals("HellReflection"))
                    {
                        OpenMessage("Reflection");
                        GameStateProperty.SetValueAndForceNotify(GameState.Reflection);
                        ReflectionDataProperty.CurrentForceNotify();
                    }
                    else
                    {
                        // ここで初めて全体を表示
                        _talkUiCanvasGroup.alpha = 1f;
                        _talkUiCanvasGroup.interactable = true;

                        // ステール止め表情をリセット→選択待ちへ
                        GameStateProperty.SetValueAndForceNotify(GameState.FaceReset);
                    }
                    break;

                // All four action states resolve the same way: read the scenario results, animate
                // the gauge and, once that completes, return through FaceReset to Wait.
                case GameState.Questions:
                case GameState.Talkings:
                case GameState.Spirits:
                case GameState.Presents:
                    // ｶｳﾝﾄ増やす
                    // ｶｳﾝﾄ残ってるか
                    // 好感度更新
                    // 表情制御リセット > Wait
                    StatusValueUpdateAsObservable()
                        .DoOnCompleted(() =>
                        {
                            // ステール止め表情をリセット→選択待ちへ
                            GameStateProperty.SetValueAndForceNotify(GameState.FaceReset);
                        })
                        .Subscribe();
                    break;

                // The story has ended. The movie ad is shown only for episode 10 when FirstBuyFlg
                // is false, and in that case the move home starts from the reward callback, so it
                // waits for the ad.
                case GameState.Scenario:
                    Close();
                    _frameStoryBackground.SetActive(false);

                    // 会話終了時点で動画が流れるかチェック → 広告見せる？（コードチェックorコマンドで指定できるように？）→ ホーム画面遷移
                    if (_isStoryRelease && !Database<Database>.Instance.SaveData.BaseData.FirstBuyFlg)
                    {
                        // 動画閲覧用広告表示
                        AdManager.ShowMovieAd(
                            AdNetwork.Lottery,
                            null,
                            reward =>
                            {
                                // ホーム画面に遷移する
                                LoadHomeSceneAsObservable()
                                    .Subscribe();
                            });
                    }
                    else
                    {
                        // ホーム画面に遷移する
                        LoadHomeSceneAsObservable()
                            .Subscribe();
                    }

                    break;

                // The reflection menu was disabled when the data was applied, and is re-enabled at
                // each wait.
                case GameState.Reflection:
                    // 通常ターンに戻す
                    _talkReflection.EnableMenu(true);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Registers the end-of-scenario listener and sets DevilName. It then polls every frame
        /// until boot loading ends. TakeWhile completes on the first frame where IsWaitBootLoading
        /// is false, so the start-up block runs once.
        /// </summary>
        protected override void OnOpen()
        {
            SoundManager.PlayBGM("Hell");

            // ｼﾅﾘｵ終了イベント登録
            Engine.ScenarioPlayer.OnEndScenario.AddListener(OnEndScenario);

            // パラメータ送信
            Engine.Param.TrySetParameter("DevilName", Characters.CurrentRow().Spell);

            // ローディングが完了して開始
            this.UpdateAsObservable()
                .TakeWhile(_ => Engine.IsWaitBootLoading)
                .DoOnCompleted(() =>
                {
                    // The game is started on the label chosen by OpenScene or OpenReflection
                    // before the boot data is cleared.
                    Engine.StartGame(ScenarioLabel);
                    ClearBootData();

                    // スキップ停止
                    Engine.Config.IsSkip = false;

                    // 初回タイミング
                    IsInit = true;

                    // ｷｬﾗｸﾀｰの装飾を着替える
                    SetAvatar();

                    // ユーザー名取得
                    if (!string.IsNullOrEmpty(Database<Database>.Instance.SaveData.BaseData.Name))
                    {
                        Engine.Param.TrySetParameter("PlayerName", Database<Database>.Instance.SaveData.BaseData.Name);
                    }

                    // Chapter and episode come from the current character's scenario level row.
                    // PresentID and OrderID start at 0 so that StatusValueUpdateAsObservable sees
                    // no pending present or order.
                    Engine.Param.TrySetParameter("DevilName", Characters.CurrentRow().Spell);
                    Engine.Param.TrySetParameter("CurrentChapter", Characters.CurrentData().ScenarioLevelsRow().Chapter);
                    Engine.Param.TrySetParameter("CurrentEP", Characters.CurrentData().ScenarioLevelsRow().Ep);
                    // True only on iOS when notifications are permitted.
                    Engine.Param.TrySetParameter("IsNotificationPermitted", JALRERA.Utility.AppConfig.IsNotificationPermitted && JALRERA.Utility.Platform.IsIOS);
                    Engine.Param.TrySetParameter("PresentID", 0);
                    Engine.Param.TrySetParameter("OrderID", 0);

                    // 全てのミミサキちゃんのアニメータにﾊﾟﾗﾒｰﾀを設置
                    var cubismModel = UnityEngine.Object.FindObjectOfType<CubismModel>();
                    // DevilIndex is set only when a CubismModel exists in the scene.
                    if (cubismModel != null)
                    {
                        var targetAnimator = cubismModel.gameObject.GetComponent<Animator>();
                        targetAnimator.SetInteger("DevilIndex", Characters.CurrentData().CharacterID);
                    }

                    // 挨拶開始
                    GameStateProperty.SetValueAndForceNotify(GameState.Greeting);
                })
                .Subscribe()
                .AddTo(this);
        }

        /// <summary>
        /// Wires the button, the menu, the reflection data and the state machine subscriptions.
        /// </summary>
        void Start()
        {
            // 物語開始ボタンを押してキャラのLV更新
            this._btnStoryStart.OnClickAsObservable()
                .Where(_ => Characters.CurrentData().CanLevelUP())
                .Subscribe(_ =>
                {
                    AnalyticsManager.SelectContent("ボタン", "シナリオスタート");
                    GameStateProperty.SetValueAndForceNotify(GameState.Scenario);
                });


            // 各選択からの行動選択
            this._talkMenu.SelectedMenuProperty
                .Skip(1)
                .Select(selectedMenu =>
                {
                    // For example, a selection whose string is "Talkings" becomes
                    // GameState.Talkings and sets MessageCode to "Talkings".
                    var enumConvert = Enum.Parse(typeof(GameState), selectedMenu.ToString());
                    if (enumConvert != null)
                    {
                        Engine.Param.TrySetParameter("MessageCode", ((GameState) enumConvert).ToString("G"));
                        return (GameState) enumConvert;
                    }

                    return GameState.Wait;
                })
                .Subscribe(gameState =>
                {
                    // The wait flag is cleared before the state changes.
                    IsCommandWaiting = false;

                    // お初で、ﾘﾐｯﾄ解放されていないなら、消化ｶｳﾝﾄを進めない
                    if (!_talkDebug.IsLimmitOff)
                    {
                        _talkCounter.CountUp();
                    }

                    // ｹﾞｰｼﾞが動くので、一度隠す
                    _talkMenu.Close();

                    // ｹﾞｰｼﾞ更新
                    GameStateProperty.SetValueAndForceNotify(gameState);
                });

            // 回想反映
            this.ReflectionDataProperty
                .Where(data => data != null)
                .Subscribe(data =>
                {
                    // Ignores data pushed before the Reflection state is entered; see
                    // OpenReflection.
                    if (GameStateProperty.Value != GameState.Reflection)
                    {
                        return;
                    }

                    // 全てのGraphicを削除
                    Engine.GraphicManager.Clear();
                    IsCommandWaiting = false;
                    _talkUiCanvasGroup.gameObject.SetActive(false);
                    _talkReflection.gameObject.SetActive(true);

                    // まずMenu無効化
                    _talkReflection.EnableMenu(false);

                    // 回想用UIへ切り替え
                    _talkReflection.ReflectionDataProperty.SetValueAndForceNotify(data);

                    // Chapter, StartEP and IsPremium reach the scenario as parameters. DevilName
                    // comes from the CharaID master, not from the current character.
                    Engine.Param.SetParameterInt("CurrentChapter", data.Chapter);
                    Engine.Param.SetParameterInt("CurrentEP", data.StartEP);
                    Engine.Param.SetParameterBoolean("IsPremiumReleased", data.IsPremium);

                    // Utageシナリオ側反映
                    Engine.Param.SetParameterString("DevilName", Characters.FindMaster(data.CharaID).Spell);
                    Engine.Param.SetParameterInt("PresentID", 0);
                    Engine.Param.SetParameterInt("OrderID", 0);
                    Engine.Param.TrySetParameter("MessageCode", GameState.Reflection.ToString("G"));

                    // Each frame while boot loading continues, the UI is hidden and, for episode
                    // 10, the background is enlarged to 1.2. If loading has already finished on
                    // the first frame, TakeWhile completes without running this body.
                    this.UpdateAsObservable().TakeWhile(_ => Engine.IsWaitBootLoading)
                        .Do(__ =>
                        {
                            // リザルト中は背景を拡大して少し隠す
                            if (_isStoryRelease)
                            {
                                var background = GameObject.Find("背景");
                                background.transform.localScale = Vector3.one * 1.2f;
                            }

                            _talkUiCanvasGroup.alpha = 0f;
                            _talkUiCanvasGroup.interactable = false;
                        })
                        .Subscribe();
                });

            // The state machine. Handlers that set another state (FaceReset to Wait, Wait to
            // Finish) re-enter this subscription synchronously.
            this.GameStateProperty
                .DistinctUntilChanged()
                .Subscribe(state =>
                {
                    switch (state)
                    {
                        case GameState.Initialize:
                            // 会話選択肢を非表示
                            _talkMenu.Close();
                            _frameStoryStart.SetActive(false);
                            _frameStoryBackground.SetActive(false);
                            break;

                        case GameState.Greeting:
                            // 操作UI開放 & 対話選択肢を表示
                            _talkUiCanvasGroup.alpha = 1f;
                            _talkUiCanvasGroup.interactable = true;
                            _talkMenu.Close();
                            _frameStoryStart.SetActive(false);
                            _frameStoryBackground.SetActive(false);

                            // カウンタをリセットしてキャラクターの立ち絵をリフレッシュ
                            _talkCounter.ActionCounterProperty.SetValueAndForceNotify(0);

                            // 回想以外ではゲージを更新する
                            if (!ScenarioLabel.Equals("HellReflection"))
                            {
                                // The reflection label skips the gauge; for other labels the gauge
                                // gets the current character, and animates only on the first
                                // scenario chapter.
                                _heartGauge.CharacterDataProperty.SetValueAndForceNotify(Characters.CurrentData());

                                if (Characters.CurrentData().IsScenarioFirstChapter())
                                {
                                    _heartGauge.GaugeUpdateAsObservable()
                                        .Subscribe();
                                }
                            }

                            break;

                        // Resets the model's Animator to sitting and idle with default triggers,
                        // re-applies avatar parameters, then moves straight to Wait.
                        case GameState.FaceReset:
                            var cubismModel = UnityEngine.Object.FindObjectOfType<CubismModel>();
                            var targetAnimator = cubismModel.gameObject.GetComponent<Animator>();

                            // ｺﾟｿｺﾟｿアクションが動いたままは不審なので、次の停まるまでは数カット分待つ
                            // 次のステート移行時に停まるように、アクションの無いアイドル状態に戻る
                            targetAnimator.SetTrigger("Pose_Sit1");
                            targetAnimator.SetTrigger("Idle1");
                            targetAnimator.SetTrigger("Default");

                            // ｷｬﾗｸﾀｰの装飾を着替える
                            SetAvatar();

                            // 選択肢選択へ
                            GameStateProperty.SetValueAndForceNotify(GameState.Wait);
                            break;

                        case GameState.Wait:
                            // Once the limit is reached, the story start is offered when a level
                            // up is possible; otherwise the story is complete and the scene
                            // finishes.
                            if (_talkCounter.IsLimmitActed)
                            {
                                // 対話数消化ポイントにたどり着いた場合
                                if (Characters.CurrentData().CanLevelUP())
                                {
                                    _frameStoryStart.SetActive(true);
                                    SoundManager.PlaySE("EffectStoryButton", 0.75f);

                                    var scenarioLevel = Characters.CurrentData().ScenarioLevelsRow();
                                    // Episode 10 plays "Start_SP". The label reads, for example,
                                    // "3 - 10" for chapter 3 episode 10.
                                    _frameStoryStart.GetComponent<Animator>().SetTrigger(scenarioLevel.Ep == 10 ? "Start_SP" : "Start");
                                    this._txtStoryValue.text = string.Format("{0} - {1}", scenarioLevel.Chapter, scenarioLevel.Ep);
                                }
                                else
                                {
                                    // ストーリー読了
                                    GameStateProperty.SetValueAndForceNotify(GameState.Finish);
                                }
                            }
                            else
                            {
                                // ｹﾞｰｼﾞ制御対象として認識 → ｹﾞｰｼﾞ制御 → 何をするのか選択肢出す演出
                                _talkMenu.Open();

                                // During the tutorial the message is the counter plus one, for
                                // example 0 gives "Tutorial1". The menu is made non-interactive so
                                // that PlayTutorial enables only the step's button.
                                if (!TutorialManager.IsCompleted)
                                {
                                    var tutorialCode = string.Format("Tutorial{0}", _talkCounter.ActionCounterProperty.Value + 1);
                                    Debug.Log(tutorialCode);

                                    OpenMessage(tutorialCode);
                                    _talkMenu.SetInteractable(false);
                                    IsCommandWaiting = false;
                                }
                            }

                            break;

                        // Story start clears graphics, hides the talk UI and disables the particle
                        // camera.
                        case GameState.Scenario:
                            // 全てのGraphicを削除
                            Engine.GraphicManager.Clear();

                            IsCommandWaiting = false;
                            _frameStoryStart.SetActive(false);
                            _frameStoryBackground.SetActive(true);
                            _talkUiCanvasGroup.alpha = 0f;
                            _talkUiCanvasGroup.interactable = false;
                            UIManager.ParticleCamera.enabled = false;

                            // Computed before LevelUP below, so it refers to the episode about to
                            // be played.
                            _isStoryRelease = Characters.CurrentData().ScenarioLevelsRow().Ep == 10;
                            if (_isStoryRelease)
                            {
                                SoundManager.PlayBGM("Story");
                            }

                            // 挨拶用ｼﾅﾘｵを走らせるためのパラメータ確定
                            // すでにこのタイミングでステートが移動する
                            // ここで先にキャラデータ側の状態を進める（特にキャラ解放フラグ）
                            Engine.Param.TrySetParameter("MessageCode", GameState.Scenario.ToString("G"));

                            this.UpdateAsObservable().TakeWhile(_ => Engine.IsWaitBootLoading)
                                .Do(__ =>
                                {
                                    // リザルト中は背景を拡大して少し隠す
                                    if (_isStoryRelease)
                                    {
                                        var background = GameObject.Find("背景");
                                        background.transform.localScale = Vector3.one * 1.2f;
                                    }
                                })
                                .Subscribe();

                            // 次の話数取得
                            Characters.CurrentData().LevelUP();
                            this._updateScenario.Scenario = Characters.CurrentData().ScenarioLevel;

                            // 計測
                            AnalyticsManager.CharacterLevelUp(
                                Characters.CurrentRow().Name,
                                Characters.CurrentData().ScenarioLevel);
                            break;

                        // Finish closes the scene and goes home with no ad.
                        case GameState.Finish:
                            Close();

                            // 操作UI開放 & 対話選択肢を表示
                            _talkUiCanvasGroup.alpha = 1f;
                            _talkUiCanvasGroup.interactable = true;

                            // 会話終了時点で動画が流れるかチェック → 広告見せる？（コードチェックorコマンドで指定できるように？）→ ホーム画面遷移
                            LoadHomeSceneAsObservable()
                                .Subscribe();
                            break;

                        default:
                            break;
                    }
                });
        }

        /// <summary>
        /// Reads the results the scenario left in ReturnPoint, ReturnLove, ReturnProfileID,
        /// PresentID and OrderID, adds them to _updateScenario and returns the gauge animation
        /// observable.
        /// </summary>
        IObservable<Unit> StatusValueUpdateAsObservable()
        {
            // 会話選択肢による更新用の好感度とLPをを取得
            var point = Engine.Param.GetParameterInt("ReturnPoint");
            var love = Engine.Param.GetParameterInt("ReturnLove");

            // 質問導入時にプロファイルが公開された場合の処理
            int profileNo;
            // A profile is recorded only when ReturnProfileID parses as an int.
            if (int.TryParse(Engine.Param.GetParameterString("ReturnProfileID"), out profileNo))
            {
                this._updateScenario.Profiles.Add(new _SQ.Scripts.Api.Scenario.Profile() { QuestionId = profileNo });
            }

            // プレゼントを購入して会話を行なった際に更新させる処理
            var itemId = Engine.Param.GetParameterInt("PresentID");
            // A used present is counted per ItemKey. For example, an existing {ItemKey 5, UseCount
            // 2} is removed and {5, 3} is appended at the end. PresentID is then reset to 0 so it
            // is not counted twice.
            if (itemId > 0)
            {
                var targetItemIndex = _updateScenario.UseItems.FindIndex(item => item.ItemKey == itemId);
                if (targetItemIndex > -1)
                {
                    var targetUsedItem = this._updateScenario.UseItems[targetItemIndex];
                    this._updateScenario.UseItems.RemoveAt(targetItemIndex);
                    this._updateScenario.UseItems.Add(new _SQ.Scripts.Api.Scenario.UseItem() { ItemKey = targetUsedItem.ItemKey, UseCount = targetUsedItem.UseCount + 1 });
                }
                else
                {
                    this._updateScenario.UseItems.Add(new _SQ.Scripts.Api.Scenario.UseItem() { ItemKey = itemId, UseCount = 1 });
                }

                // プレゼントの値を初期化
                Engine.Param.SetParameterInt("PresentID", 0);
            }

            // サイトゥービを購入時の処理
            var orderId = Engine.Param.GetParameterInt("OrderID");

            // For an order, the order's Money is added and OrderID is reset. Love and Point are
            // added, and the present animation is triggered.
            if (orderId > 0)
            {
                // 注文料金を加算
                this._updateScenario.Money += Orders.Find(orderId).Money;
                Engine.Param.SetParameterInt("OrderID", 0);

                // LPと好感度を加算したアニメーションが流れるのち、サイドバーからサイトゥービのアイテムをスポーン
                this._updateScenario.Love += love;
                this._updateScenario.Point += point;

                _animePresents.SetInteger("TypeID", Orders.Find(orderId).TypeID);
                _animePresents.SetTrigger("Present");

                // Concat makes the gauge animation wait 1 second, after the present animation
                // starts.
                return Observable.Concat(
                    Observable.Timer(TimeSpan.FromSeconds(1)).AsUnitObservable(),
                    _heartGauge.GetGaugeValuesAsObservable(point, love));
            }

            // 概要欄ﾊﾟﾗﾒｰﾀに反映 ※Utageからは操作できない点注意
            // 好感度の変動幅を計算してSlider等を更新に渡す
            this._updateScenario.Love += love;
            this._updateScenario.Point += point;

            return _heartGauge.GetGaugeValuesAsObservable(point, love);
        }

        /// <summary>
        /// Each avatar entry with a positive value that resolves to a CharaAvatars master sets that
        /// avatar's float parameter. Zero or unknown entries are skipped. OnOpen and every
        /// FaceReset call this.
        /// </summary>
        void SetAvatar()
        {
            Characters.CurrentData().AvatarData().ToObservable()
                .Where(kvp => 0 < kvp.Value)
                .Select(kvp => CharaAvatars.FindMaster(kvp.Value))
                .Where(avatar => avatar != null)
                .Subscribe(avatar =>
                {
                    Engine.Param.TrySetParameter(avatar.ParameterName(), (float) avatar.Parameter);
                });
        }

        /// <summary>
        /// Called with a scenario command. Both wait flags are set first, and Arg3 chooses the
        /// tutorial step; any value not listed keeps both flags true.
        /// </summary>
        void PlayTutorial(AdvCommandSendMessageByName command)
        {
            this.IsCommandWaiting = command.IsWait = true;

            switch (command.ParseCellOptional<string>(AdvColumnName.Arg3, string.Empty))
            {
                // 質問はプレゼントと違い、行動を入力したら直接案内された会話へ飛ぶ = プレゼントは不可
                case "Select_Question":
                    _talkMenu.Open();
                    _talkMenu.SetInteractable(true);
                    TutorialDisposable.Add(
                        UIManager.PickupButton("btnQuestion", false, true, true)
                            .OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                UIManager.ResetPickupUI();
                                _talkMenu.SetInteractable(false);

                                IsCommandWaiting = command.IsWait = false;
                                Engine.JumpScenario("Hell_Questions");
                            }));
                    break;

                // 質問と同じ
                case "Select_Talk":
                    _talkMenu.Open();
                    _talkMenu.SetInteractable(true);
                    TutorialDisposable.Add(
                        UIManager.PickupButton("btnTalking", false, true, true)
                            .OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                UIManager.ResetPickupUI();
                                _talkMenu.SetInteractable(false);

                                IsCommandWaiting = command.IsWait = false;
                                Engine.JumpScenario("Hell_Talkings");
                            }));
                    break;

                // Clicking here only clears the highlight; the wait is released by the order-list
                // watcher below.
                case "Select_Spirit":
                    _talkMenu.Open();
                    _talkMenu.SetInteractable(true);
                    TutorialDisposable.Add(
                        UIManager.PickupButton("btnSpirit", false, true, true)
                            .OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                UIManager.ResetPickupUI();
                                _talkMenu.SetInteractable(false);
                            }));

                    // サイトゥビ概要欄が閉じた際に次に進む
                    TutorialDisposable.Add(
                        this.UpdateAsObservable()
                            .Select(_ => GameObject.FindObjectOfType<HellOrderList>())
                            .DistinctUntilChanged()
                            .Skip(1)
                            .Subscribe(orderList =>
                            {
                                if (orderList == null)
                                {
                                    // サイトゥビ購入時
                                    if (Engine.Param.GetParameterInt("OrderID") > 0)
                                    {
                                        IsCommandWaiting = command.IsWait = false;
                                        Engine.JumpScenario("Hell_Spirits");
                                    }
                                    else
                                    {
                                        // OnClickAsObservableだと測ったみたいに正確なタイミングで押せず反応しない為ClickAsObservableで反応できるようにする
                                        GameObject.Find("btnSpirit").GetComponent<Button>().onClick.Invoke();
                                    }
                                }
                            }));
                    break;

                // Disposes all earlier tutorial subscriptions, highlights the present button and
                // releases the wait after 1 second.
                case "Select_Present":
                    // プレゼント購入時、基本的な所を塞ぎつつ（歯車・コメント、戻る）プレゼントボタンを隔離しクリックさせ、１秒後に案内を再開
                    TutorialDisposable.Dispose();
                    _talkMenu.SetInteractable(true);

                    // プレゼント自体には正しく遷移してもらいたいからね
                    UIManager.PickupUI(GameObject.Find("btnPresent").GetComponent<Button>(), false, true, true);
                    Observable.Timer(TimeSpan.FromSeconds(1)).DoOnCompleted(() =>
                        {
                            UIManager.ResetPickupUI();
                            _talkMenu.SetInteractable(false);

                            IsCommandWaiting = command.IsWait = false;
                        })
                        .Subscribe();
                    break;

                // Free selection: the menu becomes usable and the wait is released at once.
                case "Select_Free":
                    _talkMenu.Open();
                    _talkMenu.SetInteractable(true);
                    IsCommandWaiting = command.IsWait = false;
                    break;
            }
        }
    }
}
