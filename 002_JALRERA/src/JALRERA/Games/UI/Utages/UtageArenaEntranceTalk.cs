/*
 * Runs the arena entrance talk, where an Utage scenario guides the player through picking a grade
 * toggle and a rate button before the slot game loads. Control returns to WaitMessageCode each
 * time the scenario waits, and the current MessageCode string picks the next step. An empty code
 * opens Default, which slides in the grade and rate panel and, when State reports something
 * releasable, unlocks one item per message: senior grade, then rate 1000, then rate 10000.
 * Clicking a rate stores the grade and rate on SlotScene and checks State.CheckStartSlot. On
 * success the panel slides out before Entry is shown, and the Slot scene loads when the scenario
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using JALRERA.Slot;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace JALRERA.Games.UI.Utages
{
    public class UtageArenaEntranceTalk : UtageSceneBase
    {
        /// <summary>
        /// トーク中に表示するメッセージコード
        /// </summary>
        private enum MessageCodes
        {
            /// <summary>
            /// デフォルト
            /// </summary>
            Default,
            /// <summary>
            /// メッセージ無し
            /// </summary>
            Empty,
            /// <summary>
            /// 入場方法案内
            /// </summary>
            Entry,
            /// <summary>
            /// 初級コイン投入
            /// </summary>
            Select_Beginner,
            /// <summary>
            /// 上級コイン投入
            /// </summary>
            Select_Senior,
            /// <summary>
            /// 初級に戻る
            /// </summary>
            Finish_Beginner,
            /// <summary>
            /// 中級開放
            /// </summary>
            Release_1000,
            /// <summary>
            /// 上級開放
            /// </summary>
            Release_10000,
            /// <summary>
            /// 上級モード開放
            /// </summary>
            Release_Senior
        }

        [Header("Arena Ui")]
        [SerializeField] private RectTransform _rateContents = default;
        [SerializeField] private List<Toggle> _toggleGrade = default;
        [SerializeField] private TextMeshProUGUI _txtBiginner = default;
        [SerializeField] private TextMeshProUGUI _txtAdvanced = default;
        [SerializeField] private List<TextMeshProUGUI> _textGradeNumber = default;
        [SerializeField] private TextMeshProUGUI _txtRotationTitle = default;
        [SerializeField] private TextMeshProUGUI _txtUnlimited = default;

        [SerializeField] private List<Button> _rateButtons = default;

        /// <summary>アニメーション保存用：GradeとRateのステータス変更に利用するのみ。</summary>
        private UniRx.Subject<UniRx.Unit> _animationGradeAndRateSubject;

        public void OpenScene()
        {
            OpenSceneName("ArenaEntrance");
        }

        private void OpenMessage(MessageCodes messageCode)
        {
            // The "G" format yields the member name, for example "Select_Senior", which
            // WaitMessageCode parses back with Enum.Parse.
            OpenMessage(messageCode.ToString("G"));
        }

        /// <summary>
        /// True only when the toggle at index 1 is on; if no toggle is on, FindIndex returns -1 and
        /// this is false.
        /// </summary>
        private bool IsSelectedSenior =>
            _toggleGrade.FindIndex(toggle => toggle.isOn) == 1;
        
        /// <summary>
        /// Gradeのトグル、Rateのボタンステータスを変更する場合に利用する
        /// </summary>
        /// <param name="isShown">true = 画面内に移動, false = 画面左外に移動</param>
        private IObservable<UniRx.Unit> AnimationGradeAndRateAsObservable(bool isShown)
        {
            // Only one subject exists at a time, so starting a new animation disposes the previous
            // one, and the completion callback completes whichever subject is current.
            if(_animationGradeAndRateSubject != null)
            {
                _animationGradeAndRateSubject.Dispose();
                _animationGradeAndRateSubject = null;
            }
            _animationGradeAndRateSubject = new UniRx.Subject<UniRx.Unit>();
            _animationGradeAndRateSubject.OnNext(UniRx.Unit.Default);

            // Observable.Create defers the tween until subscription, so each subscribe starts its
            // own slide.
            return UniRx.Observable.Create<UniRx.Unit>(observer =>
            {
                var destinationStart = new Vector3(-1000f, 300f, 0f);
                var destinationEnd = new Vector3(-240f, 300f, 0f);
                _rateContents.gameObject.SetActive(true);
                // When showing, the panel starts off-screen at x -1000 and moves to x -240; when
                // hiding it runs the reverse. y stays at 300 in both cases.
                _rateContents.localPosition = isShown ? destinationStart : destinationEnd;
                // Waits 0.25 s, then moves over 0.5 s with an overshooting easeOutBack. At the end
                // it calls OnAnimationGradeAndRateComplete by name on this object, so that string
                // must match the method name.
                iTween.MoveTo(
                    _rateContents.gameObject,
                    iTween.Hash(
                        "position", isShown ? destinationEnd : destinationStart,
                        "easetype", iTween.EaseType.easeOutBack,
                        "delay", 0.25f,
                        "time", 0.5f,
                        "islocal", true,
                        "oncomplete", "OnAnimationGradeAndRateComplete",
                        "oncompletetarget", gameObject,
                        "oncompleteparams", isShown));

                // The subscriber completes only when the tween's completion callback calls
                // OnCompleted on this subject.
                return _animationGradeAndRateSubject.Subscribe(observer);
            });
        }

        /// <summary>
        /// AnimationGradeとRateが終了した時に実行される
        /// </summary>
        /// <param name="isShown"></param>
        private void OnAnimationGradeAndRateComplete(bool isShown) {
            if(!isShown)
            {
                // The panel is deactivated only after sliding out; after sliding in it stays
                // active.
                _rateContents.gameObject.SetActive(isShown);
            }

            if(_animationGradeAndRateSubject != null) {
                _animationGradeAndRateSubject.OnCompleted();
            }
        }

        private void Start()
        {
            _txtBiginner.SetTextKey("Biginner");
            _txtAdvanced.SetTextKey("Advanced");
            _txtRotationTitle.SetTextKey("RotationTitle");
            _txtUnlimited.SetTextKey("Unlimited");

            // Hidden until the Default message slides the panel in.
            _rateContents.gameObject.SetActive(false);

            // グレードのトグルを登録する
            _toggleGrade.ToObservable()
                .Subscribe(toggle =>
                {
                    // グレードのトグル値が変更された時の通知
                    toggle.OnValueChangedAsObservable()
                        .Where(_ => MessageCode != null)
                        .Subscribe(isOn =>
                        {
                            // The toggle that is on cannot be pressed again. The MessageCode
                            // filter above skips changes made while it is null, such as the reset
                            // in OnOpen, so those changes play no sound and open no message.
                            toggle.interactable = !isOn;
                            if(isOn)
                            {
                                AnalyticsManager.SelectContent("タブ", IsSelectedSenior ? "上級" : "初級");
                                SoundManager.PlaySE("Select", 0f);
                                Engine.UiManager.IsInputTrigCustom = true;
                                OpenMessage(IsSelectedSenior ? MessageCodes.Select_Senior : MessageCodes.Select_Beginner);
                            }
                            // Only the selected grade's number label is visible, found by the
                            // toggle's list index.
                            _textGradeNumber[_toggleGrade.IndexOf(toggle)].gameObject.SetActive(isOn);
                        });
                });

            // レートボタンを登録する
            _rateButtons.ToObservable()
                .Subscribe(button =>
                {
                    // The list index is cast to Rate, so _rateButtons must follow the Rate enum
                    // order.
                    var rate = (Rate) _rateButtons.IndexOf(button);
                    // Runs once in Start. A button is disabled and greyed only when its rate is
                    // neither released nor releasable yet. WaitMessageCode later sets interactable
                    // back when the rate is released.
                    if (!State.IsReleaseRate(rate) && !State.CanReleaseRate(rate))
                    {
                        button.interactable = false;
                        button
                            .GetComponentsInChildren<Graphic>()
                            .ToList()
                            .ForEach(g => g.color = Color.gray);
                    }
                });

            // レートボタンをクリックした時に発行されるストリーム
            _rateButtons
                .ToObservable()
                .SelectMany(button => button.OnClickAsObservable().Select(_ => button))
                .Subscribe(button =>
                {
                    // The clicks of all rate buttons are merged and each is mapped back to its
                    // button, so the index gives the rate.
                    SlotScene.SelectedRate = (Rate) _rateButtons.IndexOf(button);
                    AnalyticsManager.SelectContent("ボタン", " レート" + SlotScene.SelectedRate.ToString("G"));
                    // The grade is the index of the toggle that is on.
                    SlotScene.SelectedGrade = (JALRERA.Slot.Grade) _toggleGrade.FindIndex(toggle => toggle.isOn);

                    var state = State.CheckStartSlot();
                    if (state == JALRERA.Slot.PlayErrorState.Success)
                    {
                        SoundManager.PlaySE("OK", 0f);
                        UIManager.Footer.gameObject.SetActive(false);
                        // The footer is hidden first, and the Entry message opens only after the
                        // slide-out completes.
                        AnimationGradeAndRateAsObservable(false)
                            .DoOnCompleted(() =>
                            {
                                Engine.UiManager.IsInputTrigCustom = true;
                                OpenMessage(MessageCodes.Entry);
                            })
                            .Subscribe();
                    }
                    else
                    {
                        Engine.UiManager.IsInputTrigCustom = true;
                        // EnoughMoney maps to the Empty message; every other failure state opens
                        // Finish_Beginner.
                        OpenMessage(state == JALRERA.Slot.PlayErrorState.EnoughMoney ? MessageCodes.Empty : MessageCodes.Finish_Beginner);
                    }
                });
        }

        protected override void OnOpen()
        {
            // Cleared before base.OnOpen, so the first WaitMessageCode takes the Default path and
            // the toggle resets below are ignored by the toggle filter.
            MessageCode = null;
            base.OnOpen();

            if (AdManager.CanShowInterstialAd)
            {
                AdManager.ShowInterstitialAd(AdNetwork.Lottery, "Default", null);
            }

            AnalyticsManager.ContentScreen("スロット入店", "CasinoScene");

            _rateContents.gameObject.SetActive(false);

            // Each open resets to the beginner tab, and the senior toggle is shown only once that
            // grade is released.
            _toggleGrade[0].isOn = true;
            _toggleGrade[0].interactable = false;
            _toggleGrade[1].interactable = true;
            _toggleGrade[1].gameObject.SetActive(State.IsReleaseGrade(JALRERA.Slot.Grade.Senior));
            // The beginner number shows the saved SlotCount, formatted by Numbers.
            _textGradeNumber[0].text = Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount.Numbers();
            _textGradeNumber[0].gameObject.SetActive(true);
            _textGradeNumber[1].gameObject.SetActive(false);

            // シナリオ終了時のストリームを登録
            OnEndScenarioSubject.Subscribe(player =>
            {
                // Loads the Slot scene once the scenario finishes.
                UIManager.LoadSceneAnimateAsObservable("Slot", false, 0f)
                    .Subscribe();
            });

        }

        protected override void WaitMessageCode(AdvCommandSendMessageByName command)
        {
            // A null or empty code falls back to the Default message.
            if (string.IsNullOrEmpty(MessageCode))
            {
                OpenMessage(MessageCodes.Default);
                return;
            }

            // Enum.Parse throws for any name that is not a MessageCodes member.
            var code = (MessageCodes) Enum.Parse(typeof(MessageCodes), MessageCode);
            switch (code)
            {
                // Default always slides the panel in, and jumps to the release chain only when
                // State.CanRelease is true.
                case MessageCodes.Default:
                    // シナリオの再生が終わったので、グレードとレートの選択欄を表示
                    AnimationGradeAndRateAsObservable(true)
                        .Subscribe();
                    // What the player's level has opened (the Home badge) is released next, one message each.
                    if (State.CanRelease())
                        goto default;
                    break;
                // These codes wait for the player's toggle or button input and open no follow-up
                // message.
                case MessageCodes.Empty:
                case MessageCodes.Entry:
                case MessageCodes.Select_Beginner:
                case MessageCodes.Select_Senior:
                case MessageCodes.Finish_Beginner:
                    break;
                // Release_* codes also reach this branch, so each later wait checks the next item.
                // For example, with the senior grade and rate 1000 both pending, the chain runs
                // Default, Release_Senior, Release_1000, then Select_Beginner.
                default:
                    if (State.CanReleaseGrade(JALRERA.Slot.Grade.Senior))
                    {
                        State.ReleasedGrade(JALRERA.Slot.Grade.Senior);
                        _toggleGrade[1].gameObject.SetActive(true);
                        OpenMessage(MessageCodes.Release_Senior);
                    }
                    else if (State.CanReleaseRate(JALRERA.Slot.Rate._1000))
                    {
                        State.ReleasedRate(JALRERA.Slot.Rate._1000);
                        // Index 1 is Rate._1000 under the index-to-Rate cast used in Start.
                        _rateButtons[1].interactable = true;
                        OpenMessage(MessageCodes.Release_1000);
                    }
                    else if (State.CanReleaseRate(JALRERA.Slot.Rate._10000))
                    {
                        State.ReleasedRate(JALRERA.Slot.Rate._10000);
                        // Index 2 is Rate._10000 under the same cast.
                        _rateButtons[2].interactable = true;
                        OpenMessage(MessageCodes.Release_10000);
                    }
                    else
                    {
                        // When nothing is left to release, the player is prompted with the
                        // beginner selection.
                        OpenMessage(MessageCodes.Select_Beginner);
                    }
                    break;
            }
        }
    }
}
