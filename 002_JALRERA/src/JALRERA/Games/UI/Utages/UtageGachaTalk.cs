/*
 * Drives a gacha screen inside a Utage scene: it fills localized labels, wires a help button and
 * two draw buttons, and plays a draw animation followed by a detail popup. A draw click makes the
 * CanvasGroup non-interactable, passes through ExcecutionGachaAsObservable (a local balance check,
 * then a server request that emits a summon id) and then through GachaAnimationAsObservable;
 * interaction comes back on error or when the detail popup finishes showing. OnOpen picks the
 * first message from tutorial state, reward eligibility and a server reward check, and OnClose
 * resets it. PlayTutorial and OpenRewardDialog react to Utage commands by setting IsCommandWaiting
 * so the script pauses until the player acts. The _command field carries the tutorial command from
 * the draw click to the detail popup's close handler, which releases that wait.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using PrimeFramework.Semantic;

using static _SQ.Scripts.Api.Gacha;
using static _SQ.Scripts.Api.Reward;

namespace JALRERA.Games.UI.Utages
{
    public class UtageGachaTalk : UtageSceneBase
    {
        /// <summary>
        /// Each member name becomes a message key through ToString("G") before it reaches
        /// OpenMessage or MessageCode, so renaming a member changes the key the scene receives.
        /// </summary>
        public enum MessageCodes
        {
            Default,
            Reward,
            Rewarded,
            Tutorial,
        }

        [Header("Gacha Ui")]
        [SerializeField]

        private TextMeshProUGUI _txtTitle;
        [SerializeField]
        private Button _btnInformation;

        /// <summary>
        /// Panel shown by the information button; nothing in this class hides it again.
        /// </summary>
        [SerializeField]
        TweenAnimeObject _infoContents;

        [SerializeField]
        Button _btnGachaMedal;

        [SerializeField]
        TextMeshProUGUI _txtGachaMedal;

        [SerializeField]
        Button _btnGachaStone;

        [SerializeField]
        TextMeshProUGUI _txtGachaStone;

        /// <summary>
        /// Stays active only for the 4.5 second window in GachaAnimationAsObservable.
        /// </summary>
        [Header("Gacha Animation")]
        [SerializeField]
        private GameObject _gachaPanel;
        /// <summary>
        /// Receives a trigger built from "GachaLevel_" and the summoned row's rarity.
        /// </summary>
        [SerializeField]
        private Animator _animeGacha;

        [Header("Info")]
        [SerializeField]
        TextMeshProUGUI _txtInfoTitle;
        [SerializeField]
        TextMeshProUGUI _txtInfoTypeTitle;
        [SerializeField]
        TextMeshProUGUI _txtInfoTypeDetail;
        [SerializeField]
        TextMeshProUGUI _txtInfoLvTitle;
        [SerializeField]
        TextMeshProUGUI _txtInfoLvDetail;
        [SerializeField]
        TextMeshProUGUI _txtInfoDispatchTitle;
        [SerializeField]
        TextMeshProUGUI _txtInfoDispatchDetail;
        [SerializeField]
        TextMeshProUGUI _txtInfoDischargeTitle;
        [SerializeField]
        TextMeshProUGUI _txtInfoDischargeDetail;

        /// <summary>
        /// Set only inside PlayTutorial's Play_Gacha click handler, and read only when the tutorial
        /// detail popup closes, where its IsWait is cleared so the Utage script can go on.
        /// </summary>
        Utage.AdvCommandSendMessageByName _command;

        /// <summary>
        /// The Utage parameters are written after the scene opens, with the player name from save
        /// data and the spell of the current character row.
        /// </summary>
        public void OpenScene()
        {
            this.OpenSceneName("Gacha");
            this.Engine.Param.SetParameter("PlayerName", Database.Instance.SaveData.BaseData.Name);
            this.Engine.Param.TrySetParameter("DevilName", Characters.CurrentRow().Spell);
        }

        void OpenMessage(MessageCodes messageCode)
        {
            this.OpenMessage(messageCode.ToString("G"));
        }

        /// <summary>
        /// Gates the server reward check in OnOpen. It holds only after the tutorial is done and
        /// save data passes the level-3 scenario check.
        /// </summary>
        private static bool CanTakeReward
        {
            get
            {
                return TutorialManager.IsCompleted
                && Database.Instance.SaveData.IsOverCharaScenarioLevel(3); // ストーリー開放済み
            }
        }

        /// <summary>
        /// Needs all three: the flag that OpenRewardDialog sets after a successful playback, a
        /// non-empty saved reward row for RewardID.Gacha, and that row's CheckGachaReward. It is
        /// read only when the server reward check fails.
        /// </summary>
        private static bool IsRewardedHour
        {
            get
            {
                UserRewardDataRow reward = Rewards.FindSaveData(RewardID.Gacha);
                return AppConfig.IsWatchedRewardMovie && !reward.IsEmpty() && reward.CheckGachaReward();
            }
        }

        /// <summary>
        /// Both draw buttons share the "GachaOnePlay" label key. The click subscriptions made here
        /// serve the whole screen's lifetime.
        /// </summary>
        void Start()
        {
            _txtTitle.SetTextKey("Gacha");

            _txtGachaMedal.SetTextKey("GachaOnePlay");
            _txtGachaStone.SetTextKey("GachaOnePlay");

            _txtInfoTitle.SetTextKey("GachaInfoTitle");
            _txtInfoTypeTitle.SetTextKey("GachaInfoTypeTitle");
            _txtInfoTypeDetail.SetTextKey("GachaInfoTypeDetail");
            _txtInfoLvTitle.SetTextKey("GachaInfoLvTitle");
            _txtInfoLvDetail.SetTextKey("GachaInfoLvDetail");
            _txtInfoDispatchTitle.SetTextKey("GachaInfoDispatchTitle");
            _txtInfoDispatchDetail.SetTextKey("GachaInfoDispatchDetail");
            _txtInfoDischargeTitle.SetTextKey("GachaInfoDischargeTitle");
            _txtInfoDischargeDetail.SetTextKey("GachaInfoDischargeDetail");

            _btnInformation.OnClickAsObservable().Subscribe(_ =>
            {
                AnalyticsManager.SelectContent("ボタン", "ガチャヘルプ");
                SoundManager.PlaySE("OK");
                _infoContents.Show();
            });

            // ガチャメダル引く
            _btnGachaMedal.OnClickAsObservable().Subscribe(_ =>
            {
                // Interaction goes off before the request so repeated taps can't start a second
                // draw. It comes back in DoOnError, or later once SummonDetail's show tween
                // reaches Completed.
                this.CanvasGroup.interactable = false;
                SoundManager.PlaySE("OK");

                // Do stores each emitted id and DoOnCompleted reads it, so the animation uses the
                // last id and starts only after the request completes. If the request completes
                // without emitting, the id stays 0 and FindMaster(0) is looked up.
                int gachaSummonId = 0;

                this.ExcecutionGachaAsObservable(false)
                    .DoOnError(exception =>
                    {
                        base.CanvasGroup.interactable = true;
                        // Only the message "NothingSummon" opens the all-level-max dialog. Any
                        // other message goes to default, including "Nothing", which
                        // ExcecutionGachaAsObservable throws when the ticket check fails.
                        switch (exception.Message)
                        {
                            case "NothingSummon":
                                Dialog.OpenAsObservable(Dialog.Style.Elefs_AllLevelMax).Subscribe();
                                break;
                            default:
                                Dialog.OpenAsObservable(Dialog.Style.GachaMedalEmpty).Subscribe();
                                break;
                        }
                    })
                    .Do(summonId => gachaSummonId = summonId)
                    .DoOnCompleted(() =>
                    {
                        this.GachaAnimationAsObservable(gachaSummonId).Subscribe();
                    })
                    .Subscribe();
            });

            // ガチャストーン引く
            _btnGachaStone.OnClickAsObservable().Subscribe(_ =>
            {
                this.CanvasGroup.interactable = false;
                SoundManager.PlaySE("OK");

                var gachaSummonId = 0;

                // Passing true selects GachaType.Dia once the tutorial is done, with a balance
                // check of UseDiaCheck(3).
                this.ExcecutionGachaAsObservable(true)
                    .DoOnError(exception =>
                    {
                        base.CanvasGroup.interactable = true;
                        switch (exception.Message)
                        {
                            case "NothingSummon":
                                // 全キャラレベルマックスダイアログ
                                Dialog.OpenAsObservable(Dialog.Style.Elefs_AllLevelMax).Subscribe();
                                break;
                            // Concat opens the credit list only after the CreditEmpty dialog's
                            // stream completes. The list gets its close button enabled, and the
                            // gacha screen is logged to analytics again when the list finishes
                            // closing.
                            default:
                                // 課金専用のダイアログ
                                Dialog.OpenAsObservable(Dialog.Style.CreditEmpty)
                                    .AsUnitObservable()
                                    .Concat(
                                        CreditList.ShowContentsAsObservable()
                                            .Do(list =>
                                            {
                                                list.CloseButtonEnable.SetValueAndForceNotify(true);
                                                list.OnCloseComplete += () => AnalyticsManager.ContentScreen("ガチャ画面", "GachaScene");
                                            })
                                            .AsUnitObservable()
                                    )
                                    .Subscribe();
                                break;
                        }
                    })
                    .Do(summonId => gachaSummonId = summonId)
                    .DoOnCompleted(() =>
                    {
                        this.GachaAnimationAsObservable(gachaSummonId).Subscribe();
                    })
                    .Subscribe();
            });
        }

        /// <summary>
        /// Without this reset, a Reward, Rewarded or Tutorial code would stay in MessageCode and
        /// carry into the next visit.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            // キープしている店員用のメッセージを復帰
            this.MessageCode = MessageCodes.Default.ToString("G");
        }

        /// <summary>
        /// A finished tutorial shows the screen, may show an interstitial, logs the screen and
        /// picks a message. Otherwise the screen stays hidden for PlayTutorial to reveal.
        /// </summary>
        protected override void OnOpen()
        {
            base.OnOpen();

            // チュートリアル完了済みならそのまま何もせず終了
            if (TutorialManager.IsCompleted)
            {
                this.CanvasGroup.alpha = 1f;
                this.CanvasGroup.interactable = true;

                // The interstitial is shown only when AdManager reports that it can show one.
                if (AdManager.CanShowInterstialAd)
                {
                    AdManager.ShowInterstitialAd(AdNetwork.Lottery, "Default", null);
                }

                AnalyticsManager.ContentScreen("ガチャ画面", "GachaScene");

                // リワード受け取りが可能ならリワード受け取り吹き出し
                if (CanTakeReward)
                {
                    // The server check picks the message. Completion opens Reward, and an error
                    // opens Rewarded when IsRewardedHour holds, else Default. For example, if the
                    // check errors after a successful playback this session and the saved row
                    // passes CheckGachaReward, the player sees Rewarded.
                    ApiManager.AuthAsObservable
                        .SelectMany(api => api.Reward.CheckPlayBackNoDialogAsObservable(RewardTypeEnum.GachaMoviePlayBack))
                        .DoOnError(exception => this.OpenMessage(IsRewardedHour ? MessageCodes.Rewarded : MessageCodes.Default))
                        .DoOnCompleted(() => this.OpenMessage(MessageCodes.Reward))
                        .Subscribe();
                }
                else
                {
                    this.OpenMessage(MessageCodes.Default);
                }
            }
            else
            {
                // ガチャメッセージ
                this.OpenMessage(MessageCodes.Tutorial);

                // Hidden, non-interactable and with the footer off until PlayTutorial's Play_Gacha
                // case sets alpha back to 1.
                this.CanvasGroup.alpha = 0f;
                this.CanvasGroup.interactable = false;
                UIManager.Footer.SetEnable(false);
            }
        }

        /// <summary>
        /// Sounds, the BGM fade and the panel start at once. The returned stream then waits 4.5
        /// seconds, restarts BGM, hides the panel, and shows SummonDetail for the drawn row.
        /// </summary>
        IObservable<Unit> GachaAnimationAsObservable(int gachaSummonId)
        {
            // 音を鳴らす
            SoundManager.PlaySE("GachaIn");
            SoundManager.PlaySE("GachaStart", 0.75f);
            SoundManager.PlaySE("GachaJingle", 1f);
            SoundManager.FadeOutBGM(0.9f);

            _gachaPanel.SetActive(true);

            // The row's TreasureRare value picks the animator trigger; for example, a value of 3
            // fires "GachaLevel_3".
            SummonCharactersRow summonData = SummonCharacters.FindMaster(gachaSummonId);
            _animeGacha.SetTrigger("GachaLevel_" + summonData.TreasureRare());

            // Concat keeps the detail popup from opening until the timer completes and the panel
            // has been hidden.
            return Observable.Concat(
                // ガチャ演出が終わったら
                Observable.Timer(TimeSpan.FromSeconds(4.5f))
                    .AsUnitObservable()
                    .DoOnCompleted(() =>
                    {
                        // BGMを再生する
                        SoundManager.ReStartBGM();

                        _gachaPanel.SetActive(false);
                    }),
                SummonDetail.ShowContentsAsObservable()
                    .Do(detail =>
                    {
                        detail.ContentsUpdate(summonData, true);

                        // 詳細表示の演出が終わったら
                        detail.OnShowObservable.Where(status => status == TweenAnimationState.Completed)
                            .Subscribe(status => this.CanvasGroup.interactable = true);

                        // 詳細終了の演出が終わったら=チュートリアル
                        if (!TutorialManager.IsCompleted)
                        {
                            // Only during the tutorial: closing the detail hides the screen again
                            // and clears both _command.IsWait and IsCommandWaiting, which lets the
                            // script move past the draw.
                            detail.OnCloseObservable.Where(status => status == TweenAnimationState.Completed)
                                .Subscribe(status =>
                                {
                                    this.CanvasGroup.alpha = 0f;
                                    this.CanvasGroup.interactable = false;
                                    this._command.IsWait = false;
                                    this.IsCommandWaiting = false;
                                });
                        }
                    })
                    .AsUnitObservable()
            );
        }

        /// <summary>
        /// Before the tutorial is complete the type stays Free and no balance is checked.
        /// Afterwards Dia needs UseDiaCheck(3) and Ticket needs UseGachaTicketCheck; a failed check
        /// returns an error stream with message "Nothing" and sends no server request.
        /// </summary>
        IObservable<int> ExcecutionGachaAsObservable(bool isDia)
        {
            GachaType type = GachaType.Free;

            if (TutorialManager.IsCompleted)
            {
                type = isDia ? GachaType.Dia : GachaType.Ticket;
                var hasEnough = isDia
                    ? Database.Instance.SaveData.UseDiaCheck(3)
                    : Database.Instance.SaveData.UseGachaTicketCheck();

                if (!hasEnough)
                {
                    return Observable.Throw<int>(new Exception("Nothing"));
                }
            }

            // Authenticates first, then asks the server for the draw of the chosen type; the
            // emitted value is the summon id used for the animation.
            return ApiManager.AuthAsObservable
                .SelectMany(api => api.Gacha.GetGachaDataAsObservable(type));
        }

        /// <summary>
        /// 広告を受け取るかどうかのダイアログを開く
        /// </summary>
        protected virtual void OpenRewardDialog(Utage.AdvCommandSendMessageByName command)
        {
            // リワード広告を受け取らないとメッセージが戻らないので、最初は必ず受け取れなかったようにしておく
            AppConfig.IsWatchedRewardMovie = false;

            // Yes starts a movie ad whose callback reports success as a bool. On success the
            // playback is reported to the server, the watched flag is set, and the reward item
            // from save data is shown in the present box. When that box's close stream completes,
            // the Default message returns and the command wait clears after 0.1 seconds.
            Dialog.OpenAsObservable(Dialog.Style.PlayRewardMovie_Gacha)
                .Subscribe(dialog =>
                    dialog.YesButtonOnClickAsObservable().Subscribe(_ =>
                        AdManager.ShowMovieAd(AdNetwork.Lottery, null, reward =>
                        {
                            // A failed playback opens only the error dialog; it changes neither
                            // the watched flag nor IsCommandWaiting.
                            if (reward)
                            {
                                // 動画を視聴したことを記録する
                                AnalyticsManager.SelectContent("リワード広告", "ガチャメダル×5");

                                // リワードできましたと通知する
                                ApiManager.AuthAsObservable
                                    .SelectMany(api => api.Reward.PlayBackPresentAsObservable(RewardTypeEnum.GachaMoviePlayBack))
                                    .DoOnCompleted(() =>
                                    {
                                        // ガチャのセリフを戻す。最後に戻さないと前回のガチャのセリフが残ってガチャボタン押したときにリワード感謝セリフが流れなくなる
                                        AppConfig.IsWatchedRewardMovie = true;

                                        // 向こうでメダルの増加はしてくれてるので増加演出を出す
                                        UserRewardItemData rewardItem = Database.Instance.SaveData.UserRewardItemData;
                                        // The present row is built from the save data's
                                        // UserRewardItemData ID, category and value.
                                        PresentBoxDetail.ShowContentsAsObservable()
                                            .Do(detail => detail.UserPresent.SetValueAndForceNotify(
                                                new UserPresentBoxRow(rewardItem.ID, rewardItem.ItemCategory, rewardItem.Value)
                                            ))
                                            .SelectMany(detail => detail.OnCloseObservable
                                                .DoOnCompleted(() =>
                                                {
                                                    // Restoring Default here keeps the earlier reward
                                                    // line from being shown again on the next message.
                                                    this.OpenMessage(MessageCodes.Default);
                                                    this.Engine.UiManager.IsInputTrigCustom = true;

                                                    // TimerにしているのはCommandControllerに記述していた待ちコマンドの記述を真似している
                                                    Observable.Timer(TimeSpan.FromSeconds(0.1f))
                                                        .DoOnCompleted(() => this.IsCommandWaiting = false)
                                                        .Subscribe();
                                                })
                                            )
                                        .Subscribe();
                                    })
                                    .Subscribe();
                            }
                            else
                            {
                                Dialog.OpenAsObservable(Dialog.Style.RewardMovieError).Subscribe();
                            }
                        })
                    )
                );
        }

        /// <summary>
        /// The Utage wait is set first, and each case decides when it is released. A missing Arg3
        /// parses to an empty string, matches no case, and leaves the wait set.
        /// </summary>
        private void PlayTutorial(Utage.AdvCommandSendMessageByName command)
        {
            this.IsCommandWaiting = command.IsWait = true;

            switch (command.ParseCellOptional(Utage.AdvColumnName.Arg3, string.Empty))
            {
                // ガチャ開始通知
                case "Play_Gacha":
                    // 表示して操作可能にする
                    this.CanvasGroup.alpha = 1f;
                    this.CanvasGroup.interactable = true;

                    // チュートリアル用に十連ガチャチケットを渡しておく
                    Database.Instance.SaveData.BaseData.GachaTicket = 10;

                    // 特定のボタン以外には操作させない設定
                    _btnGachaMedal.enabled = true;
                    // Pickup limits input to the medal button over a black overlay. The draw
                    // itself still runs through the Start subscription, and because the tutorial
                    // is unfinished it requests GachaType.Free.
                    UnityEngine.UI.Button gachaButton = UIManager.PickupUI(_btnGachaMedal, onBlack: true);

                    // On the first click of the picked-up button the pickup is undone, the footer
                    // turned off and the command stored for the detail close handler. SelectMany
                    // then keeps following clicks on the original medal button.
                    TutorialDisposable.Add
                    (
                        gachaButton.OnClickAsObservable().SelectMany(_ =>
                        {
                            //スクリプトを進行させるためにPickupButtonを元に戻す
                            UIManager.ResetPickupUI();
                            UIManager.Footer.SetEnable(false);
                            // 話が進むのを待つ設定にする
                            _command = command;
                            return _btnGachaMedal.OnClickAsObservable();
                        }
                        ).Subscribe()
                    );

                    break;

                // ガチャ後の店員と話すシーンの開始通知
                case "Next_Area":
                    // The footer is enabled before the lookup, and GameObject.Find returns only an
                    // active object named "btnArea".
                    UIManager.Footer.SetEnable(true);

                    // ボタン押したら進行直前でメニューレイキャストを切る
                    Button pickupButton = GameObject.Find("btnArea").GetComponent<Button>();
                    UnityEngine.UI.Button areaButton = UIManager.PickupUI(pickupButton, onBlack: true);

                    // The click turns off the menu raycaster before the pickup is reset and the
                    // footer disabled; the wait set at the top is not cleared in this case.
                    TutorialDisposable.Add(areaButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        UIManager.MenuUiRaycaster.enabled = false;

                        //スクリプトを進行させるためにPickupButtonを元に戻す
                        UIManager.ResetPickupUI();
                        UIManager.Footer.SetEnable(false);
                    }));
                    break;

                // イレギュラー通知 プレゼントボックス受取
                case "Present":
                    string presentId = command.ParseCellOptional(Utage.AdvColumnName.Arg4, string.Empty);
                    // Only the id "GachaMedal" grants anything; for example, 10 tickets become 20.
                    // Any other id adds nothing, and the wait is released either way.
                    if (presentId.Equals("GachaMedal"))
                    {
                        Database.Instance.SaveData.BaseData.GachaTicket += 10;
                    }
                    this.IsCommandWaiting = command.IsWait = false;
                    break;
            }
        }
    }
}
