/*
 * Sets up the home screen when the scene starts: it localizes labels, sends or drops pending
 * internal data, and opens the matching talk panel whenever the menu index changes. After the
 * tutorial, timers poll game state to refresh badges and the home panel's interactability. A chain
 * of login-time panels ends by wiring the reward-video handlers, and the scene reloads when the
 * app resumes on a new day. Before the tutorial ends, it clears badges, disables the reward video
 * and opens either the prologue or the home talk. OnClickMenu routes button presses to list
 * panels, menu index changes or scene loads.
 */
using System;
using System.Linq;
using PrimeFramework.DI;
using JALRERA.Games.UI.Utages;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;


namespace JALRERA.Games
{
    public class HomeScene : BaseScene
    {
        #region SerializeFields
        [SerializeField] private Badge _badgeStaff;
        [SerializeField] private Badge _badgeCasino;


        [SerializeField] private Badge _badgeMenu;
        [SerializeField] private TMPro.TextMeshProUGUI _txtMenu;
        


        [SerializeField] private UtagePrologueTalk _prologueTalk;
        [SerializeField] private UtageHomeTalk _homeTalk;
        [SerializeField] private UtageHellEntranceTalk _hellEntranceTalk;
        [SerializeField] private UtageHellTalk _hellTalk;
        [SerializeField] private UtageGachaTalk _gachaTalk;
        [SerializeField] private UtageArenaEntranceTalk _arenaEntranceTalk;


        [SerializeField] private RewardContents _rewardVideo;
        [SerializeField] private TMPro.TextMeshProUGUI _txtRewardVideo;
        
        [Header("HomeFooter")]
        [SerializeField] private TMPro.TextMeshProUGUI _txtHell;
        [SerializeField] private TMPro.TextMeshProUGUI _txtHellBG;
        [SerializeField] private TMPro.TextMeshProUGUI _txtSummon;
        [SerializeField] private TMPro.TextMeshProUGUI _txtGacha;
        [SerializeField] private TMPro.TextMeshProUGUI _txtTapGame;
        [SerializeField] private TMPro.TextMeshProUGUI _txtBattle;



        [Header("Debug")]
        [SerializeField] private DebugButton DebugButtonPrefab;

        #endregion

        /// <summary>
        /// Holds the date recorded on each resume. It starts at today, so the first value in the
        /// day-change pipeline is the launch day, and DateTime.Today carries no time of day.
        /// </summary>
        readonly ReactiveProperty<DateTime> _onApplicationPauseDateTime = new ReactiveProperty<DateTime>(DateTime.Today);

        public UtageHellTalk HellTalk => _hellTalk;

        /// <summary>
        /// The base setup runs first; everything below assumes the header, footer and managers it
        /// depends on are ready.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            _txtMenu.SetTextKey("Menu");
            _txtRewardVideo.SetTextKey("RewardVideo");
            _txtHell.SetTextKey("Hell");
            _txtHellBG.SetTextKey("Hell");
            _txtSummon.SetTextKey("UsingSummon");
            _txtGacha.SetTextKey("Gacha");
            _txtTapGame.SetTextKey("TapGame");
            _txtBattle.SetTextKey("BattleGame");
            
            // This key marks internal data still waiting; the data is deleted whether or not
            // it is valid, and uploading is tried only when it is (deleted once the
            // upload, which reads it, has ended).
            if (PlayerPrefs.HasKey("DataType"))
            {
                if (InternalGameData.IsInternalDataValid())
                {
                    // Finally runs after either completion or error, so the pending data is
                    // deleted even when the upload fails; the empty error handler only keeps the
                    // error from reaching Subscribe.
                    ApiManager.AuthAsObservable
                        .SelectMany(api => api.Item.InternalGameDataCollectiveReceiptAsObservable())
                        .DoOnError(exception =>
                        {
                        })
                        .DoOnCompleted(() => { Debug.Log("InternalGameDataCollectiveReceiptAsObservable"); })
                        .Finally(InternalGameData.DeleteInternalData)
                        .Subscribe();
                }
                else
                {
                    InternalGameData.DeleteInternalData();
                }
            }


            UIManager.Header.gameObject.SetActive(true);
            UIManager.Footer.gameObject.SetActive(true);

            UIManager.ShowFooterArea(true);
            // Skip(1) drops the value the property replays on subscribe, so only later menu
            // changes open panels. The initial home state is handled further down by the direct
            // PlayBGM and OpenScene calls. AddTo(this) ends the subscription with this component.
            UIManager.MenuIndexProperty
                .Skip(1)
                .Subscribe(menu =>
                {
                    // The menu values are distinct, so at most one of these checks matches a given
                    // change.
                    if (menu == UIManager.Menu.Home)
                    {
                        SoundManager.PlayBGM("Home");
                        _homeTalk.OpenScene();

                        // Subscribing starts the release wait; its result is ignored here.
                        _homeTalk.WaitReleaseAsObservable().Subscribe();
                    }

                    if (menu == UIManager.Menu.Gacha)
                    {
                        _gachaTalk.OpenScene();
                    }

                    if (menu == UIManager.Menu.Casino)
                    {
                        // Before the tutorial is complete, selecting the casino menu does nothing
                        // in this handler.
                        if (TutorialManager.IsCompleted)
                        {
                            // The arena entrance opens only when the slot check completes. On
                            // error a dialog is shown instead, and pressing its OK button clears
                            // the children of the menu UI area.
                            ApiManager.AuthAsObservable
                                .SelectMany(api => api.User.CheckSlotAsObservable())
                                .DoOnError(exception =>
                                {
                                    Dialog.Open(DialogStyle.OK, "ErrorGetData".ReturnTextKey(), dialog =>
                                    {
                                        dialog.YesButtonOnClickAsObservable()
                                            .Subscribe(_ => { UIManager.MenuUiRectTransform.RemoveChildrens(); });
                                    });
                                })
                                .DoOnCompleted(() =>
                                {
                                    Debug.Log("CheckSlotAsObservable");
                                    _arenaEntranceTalk.OpenScene();
                                }).Subscribe();
                        }
                    }

                    if (menu == UIManager.Menu.HellEntrance)
                    {
                        _hellEntranceTalk.OpenScene();
                    }

                    if (menu == UIManager.Menu.HellTalk)
                    {
                        _hellTalk.OpenScene();
                    }
                })
                .AddTo(this);

            SoundManager.PlayBGM("Home");

            // The interstitial check runs on every scene start, not only after button presses.
            if (AdManager.CanShowInterstialAd)
            {
                AdManager.ShowInterstitialAd(AdNetwork.Lottery, AdLocation.Default);
            }

            if (TutorialManager.IsCompleted)
            {
                // The parameter is set before the home talk opens, so the scenario can read the
                // current character's Spell from its first line.
                Engine.Param.TrySetParameter("DevilName", Characters.CurrentRow().Spell);

                _homeTalk.OpenScene();

                // Polls every 0.1 s whether Home is the current scene. DistinctUntilChanged lets
                // the body run once for the first value and then only when it flips. For example,
                // the ticks Home, Home, TapGame, Home produce true, false, true. Analytics logging
                // and manager deletion therefore happen once per return to Home.
                Observable.Interval(TimeSpan.FromSeconds(0.1f))
                    .Select(_ => (UIManager.CurrentSceneName == UIManager.Scene.Home))
                    .DistinctUntilChanged()
                    .Subscribe(isHomeScene =>
                    {
                        if (isHomeScene)
                        {
                            AnalyticsManager.ContentScreen("ホーム", "HomeScene");
                            // The deletion result is discarded and errors go to an empty handler,
                            // so a failure here does not stop the polling.
                            Container.DeleteManager<global::Games.Scripts.TapGame.Manager.TapGameManager>()
                                .Subscribe(_=>{},e=>{ });
               
                            if (!_homeTalk.CanvasGroup.interactable)
                            {
                                _homeTalk.CanvasGroup.interactable = true;
                            }
                        }
                        else
                        {
                            // The home panel stops taking input whenever another scene is current.
                            _homeTalk.CanvasGroup.interactable = false;
                        }

                        // This badge is refreshed only on the Home/not-Home transitions above, not
                        // on every tick.
                        _badgeCasino.Value = Slot.State.CanRelease() ? "！" : string.Empty;
                    })
                    .AddTo(this);

                // The call without an argument sets the badge before the first tick. The Where
                // skips ticks while the save data is null. If three rows report finished work, the
                // badge is set to 3 and is not touched again until that count changes.
                _badgeStaff.SetBadgeCount();
                Observable.Interval(TimeSpan.FromSeconds(0.5f))
                    .Where(_ => SummonCharacters.SaveData() != null)
                    .Select(_ => SummonCharacters.SaveData().Count(data => data.IsWorkFinished()))
                    .DistinctUntilChanged()
                    .Subscribe(count => _badgeStaff.SetBadgeCount(count))
                    .AddTo(this);

                // Any present in the box shows "！". A count of 0 clears the badge, and repeated
                // equal counts are filtered out.
                _badgeMenu.SetBadgeCount();
                Observable.Interval(TimeSpan.FromSeconds(0.5f))
                    .Select(_ => PresentsBox.SaveDatas().Count)
                    .DistinctUntilChanged()
                    .Subscribe(count => _badgeMenu.Value = ((count > 0) ? ("！") : (string.Empty)))
                    .AddTo(this);

                // Concat subscribes to each step only after the previous one completes. The order
                // is login bonus, daily bonus, review prompt, banners, present fetch, then the
                // home talk release. The reward-video handlers are assigned only after the whole
                // chain completes.
                ApiManager.AuthAsObservable
                    .SelectMany(api => api.Check.LoginBonusCheckAsObservable())
                    .DoOnCompleted(() =>
                    {
                        LoginBonusPanel.ShowAsObservable()
                            .Concat(DailyBonusPanel.ShowAsObservable())
                            .Concat(SystemManager.ShowProvideAppReviewAsObservable(1))
                            .Concat(HomeBannerList.ShowContentsAsObservable(_mainCanvas.transform, Characters.CurrentData())
                                .AsUnitObservable())
                            .Concat(ApiManager.AuthAsObservable
                                .SelectMany(api => api.UserPresent.FetchCurrentPresentDataAsObservable())
                                .AsUnitObservable())
                            .Concat(_homeTalk.WaitReleaseAsObservable())
                            .DoOnCompleted(() =>
                            {
                                // The debug button is created only in debug builds and is parented
                                // under the system UI layer.
                                if (AppSettings.IsDebugBuild)
                                {
                                    Instantiate(DebugButtonPrefab)
                                        .SetParent(UIManager.SystemUiRectTransform);
                                }

                                // The save data is looked up on every call, so availability
                                // follows the current reward state.
                                _rewardVideo.CanRewardHandler = () =>
                                {
                                    return Rewards.FindSaveData(RewardID.Item).CanSpecialReward();
                                };
                                _rewardVideo.RemainingTimeHander = () =>
                                {
                                    TimeSpan rest = Rewards.FindSaveData(RewardID.Item).RemainingTimeSpan();
                                    // Gives the time left as the row's waiting time minus the
                                    // elapsed span when a reward is not available, else zero.
                                    return _rewardVideo.CanRewardHandler() ? TimeSpan.Zero : TimeSpan.FromMinutes(Rewards.FindSaveData(RewardID.Item).SettingTime) - rest;
                                };
                                // Each emitted detail panel gets the movie-reward item row. The
                                // home screen view is logged again once the panel's sequence
                                // completes.
                                _rewardVideo.ShowRewardContents = () =>
                                {
                                    AnalyticsManager.SelectContent("ボタン", "リワード広告_ランダムアイテム");
                                    ItemShopDetail.ShowContentsAsObservable().DoOnCompleted(()=>
                                    
                                    {
                                        AnalyticsManager.ContentScreen("ホーム", "HomeScene");

                                    }).Subscribe(detail => { detail.ItemsRow = Items.FindMaster(ItemID.MovieReward); });
                                };
                            })
                            .Subscribe();
                    })
                    .Subscribe().AddTo(this);

                // Converting to a short date string and applying DistinctUntilChanged turns
                // same-day resumes into no emission; Skip(1) drops the initial launch-day value.
                // For example, launching on day D and resuming on D is ignored, while resuming on
                // D+1 reloads Home from a clean state.
                _onApplicationPauseDateTime
                    .Select(dateTime => dateTime.ToShortDateString())
                    .DistinctUntilChanged()
                    .Skip(1)
                    .Subscribe(_ => { UIManager.CleanLoadSceneAsObservable(UIManager.Scene.Home).Subscribe(); })
                    .AddTo(this);
            }
            else
            {
                // This branch runs while the tutorial is incomplete, so the badges are cleared and
                // the reward video is turned off.
                _badgeStaff.Value = string.Empty;
                _badgeCasino.Value = string.Empty;

                _rewardVideo.NotActive();

                // During the prologue step the prologue talk opens instead of the home talk.
                if (TutorialManager.CurrentIndex == TutorialManager.Index.Prologue)
                {
                    _prologueTalk.OpenScene();
                }
                else
                {

                    _homeTalk.OpenScene();
                    _homeTalk.WaitReleaseAsObservable().Subscribe();

                }
            }
        }

        /// <summary>
        /// The value is pushed only when the app returns from pause and only after the tutorial.
        /// ForceNotify emits even when the date is unchanged, and the pipeline above then decides
        /// whether the day actually changed.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (TutorialManager.IsCompleted)
            {
                if (pauseStatus == false)
                {
                    _onApplicationPauseDateTime.SetValueAndForceNotify(DateTime.Today);
                }
            }
        }

        // MenuButtonが押された瞬間
        public void OnClickMenu(string sceneName)
        {
            // The sound plays for every click, including names that match no case.
            SoundManager.PlaySE(SoundCode.SE_System_OK);

            // Cases that return skip the scene load at the end. Item, Credit, Character, Sammons,
            // Area and Shop jump to the ad case after opening their panels. Introduction breaks,
            // and unmatched names fall through, so both reach the scene load below.
            switch (sceneName)
            {
                case UIManager.Scene.Prologue:
                    // The home talk is closed before the prologue opens.
                    _homeTalk.Close();

                    _prologueTalk.OpenScene();
                    return;

                case UIManager.Scene.Item:
                    AnalyticsManager.SelectContent("ボタン", "アイテムショップ");
                    ItemList.ShowingContentsAsObservable().Subscribe(list =>
                    {
                        // When the list closes, the home screen view is logged again; the other
                        // list cases repeat this pattern.
                        list.OnCloseComplete += () => AnalyticsManager.ContentScreen("ホーム", "HomeScene");
                    });
                    goto case UIManager.Scene.ShowInterstitialAd;
                case UIManager.Scene.Credit:
                    AnalyticsManager.SelectContent("ボタン", "ソウルストーンショップ");
                    CreditList.ShowingContentsAsObservable().Subscribe(list =>
                    {
                        list.OnCloseComplete += () => AnalyticsManager.ContentScreen("ホーム", "HomeScene");
                    });
                    goto case UIManager.Scene.ShowInterstitialAd;
                case UIManager.Scene.Character:
                    AnalyticsManager.SelectContent("ボタン", "悪魔一覧");

                    CharaList.ShowingContentsAsObservable().Subscribe(list =>
                    {
                        list.OnCloseComplete += () => AnalyticsManager.ContentScreen("ホーム", "HomeScene");
                    });
                    goto case UIManager.Scene.ShowInterstitialAd;
                case UIManager.Scene.Sammons:
                    AnalyticsManager.SelectContent("ボタン", "小鬼使役");

                    // Creates a row, pushes the summon master with id 1 into its property, then
                    // destroys the row's GameObject.
                    ContentChildren<SummonListRow>.CreateAsObservable().Subscribe(row =>
                    {
                        row.SummonRow.SetValueAndForceNotify(SummonCharacters.FindMaster(1));
                        Destroy(row.gameObject);
                    });

                    SummonList.ShowingContentsAsObservable().Subscribe(list =>
                    {
                        list.OnCloseComplete += () => AnalyticsManager.ContentScreen("ホーム", "HomeScene");
                    });
                    goto case UIManager.Scene.ShowInterstitialAd;
                case UIManager.Scene.Area:
                    // Area only runs the interstitial check.
                    goto case UIManager.Scene.ShowInterstitialAd;
                case UIManager.Scene.Shop:
                    AnalyticsManager.SelectContent("ボタン", "プレゼントショップ");
                    ShopList.ShowingContentsAsObservable()
                        .Subscribe(list =>
                        {
                            // The shop list is set to the current character and to the present
                            // shop type before it is used.
                            list.CharactersRow.SetValueAndForceNotify(Characters.CurrentRow());
                            list.ShopListType.SetValueAndForceNotify(ShopList.ShopType.Present);
                            list.OnCloseComplete += () => AnalyticsManager.ContentScreen("ホーム", "HomeScene");
                        });
                    goto case UIManager.Scene.ShowInterstitialAd;
                case UIManager.Scene.MenuList:
                    AnalyticsManager.SelectContent("ボタン", "メニュー");

                    MenuList.ShowContentsAsObservable()
                        .Subscribe(list =>
                        {
                            list.OnCloseComplete += () => AnalyticsManager.ContentScreen("ホーム", "HomeScene");
                        });
                    // The menu list returns without the interstitial check.
                    return;
                case UIManager.Scene.ShowInterstitialAd:
                    if (AdManager.CanShowInterstialAd)
                    {
                        AdManager.ShowInterstitialAd(AdNetwork.Lottery, AdLocation.Default);
                    }

                    return;

                case UIManager.Scene.Hell:
                    // Forcing the notify makes the OnStart menu subscription reopen the entrance
                    // even if this menu is already selected; Casino and Gacha below work the same
                    // way.
                    UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.HellEntrance);

                    AnalyticsManager.SelectContent("ボタン", "魔界入り口");
                    return;

                case UIManager.Scene.Casino:
                    UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Casino);
                    
                    AnalyticsManager.SelectContent("ボタン", "幻獣バトル入り口");
                    return;

                case UIManager.Scene.Gacha:
                    UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Gacha);
                    
                    AnalyticsManager.SelectContent("ボタン", "ガチャ");
                    return;

                case UIManager.Scene.Introduction:
                    AnalyticsManager.SelectContent("ボタン", "ヘルプ");

                    // Breaking out leads to loading the scene by its name.
                    break;
                case UIManager.Scene.TapGame:
                    {
                        // The scenario is ended only after the tutorial. The asset unload is
                        // awaited through its last value, then two collections around the
                        // finalizer wait run before the scene loads, so freed memory is reclaimed
                        // before the new scene.
                        if (TutorialManager.IsCompleted)
                        {
                            Engine.EndScenario();
                        }
                        Resources.UnloadUnusedAssets()
                            .AsObservable()
                            .LastOrDefault()
                            .DoOnCompleted(() =>
                            {
                                System.GC.Collect();
                                System.GC.WaitForPendingFinalizers();
                                System.GC.Collect();
                                UIManager.LoadSceneAnimateAsObservable(sceneName).Subscribe();
                            })
                            .Subscribe();
                    }
                    return;
            }


            // Reached only by Introduction and by names that match no case.
            UIManager.LoadSceneAnimateAsObservable(sceneName).Subscribe();
        }
    }
}
