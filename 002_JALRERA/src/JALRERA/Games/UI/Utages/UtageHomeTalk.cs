/*
 * Drives the home screen's talk scene and the scripted first-run tutorial that plays on top of it.
 * OpenScene shows or hides the home controls depending on whether the tutorial is finished. It
 * then moves TutorialManager.CurrentIndex from the step the player just left to the matching home
 * step, and opens the tutorial message whose code is built from that step. While the Utage script
 * runs, PlayTutorial takes its send-message commands, reads the action name from Arg3, and pauses
 * the script by setting IsCommandWaiting and command.IsWait. It clears both once the player has
 * done what the step asks. Most steps find screens by polling FindObjectOfType, highlight the one
 * control to press through UIManager pickup calls, and keep many of their subscriptions in
 * TutorialDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Games.Scripts.TapGame.Event;
using Games.Scripts.TapGame.Manager;
using Games.Scripts.TapGame.Module;
using LitJson;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using JALRERA.Slot;
using JALRERA.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace JALRERA.Games.UI.Utages
{
    /// <summary>
    /// Home-screen talk scene built on UtageSceneBase. The fields below are the home controls that
    /// the tutorial hides, disables or re-enables step by step.
    /// </summary>
    public class UtageHomeTalk : UtageSceneBase, ISubcriber
    {
        [SerializeField]
        private GameObject _btnMenu;
        [SerializeField]
        private GameObject _btnRewardAd;
        /// <summary>
        /// Frame holding the home buttons. It is hidden while the tutorial is unfinished, and
        /// individual steps show or hide it to keep the player away from other menus.
        /// </summary>
        [SerializeField]
        private GameObject _buttonsFrame;
        /// <summary>
        /// Buttons whose Button.enabled the tutorial flips. Disabling the component blocks clicks
        /// but leaves the button visible. OnClose resets their scale.
        /// </summary>
        [SerializeField]
        private List<Button> _homeButtons;

        /// <summary>
        /// 画面の準備呼び出し
        /// </summary>
        public void OpenScene()
        {
            OpenSceneName("Home");

            // Menu, reward-ad button, frame, home buttons and footer all follow the same flag, so
            // during the tutorial only what a step explicitly enables can be used.
            _btnMenu.SetActive(TutorialManager.IsCompleted);
            _btnRewardAd.SetActive(TutorialManager.IsCompleted);
            _buttonsFrame.SetActive(TutorialManager.IsCompleted);
            _homeButtons.ForEach(button => button.enabled = TutorialManager.IsCompleted);
            UIManager.Footer.SetEnable(TutorialManager.IsCompleted);
            // Both values are set as Utage parameters so the scenario text can use the player's
            // and the current character's names.
            Engine.Param.SetParameter("PlayerName", Database.Instance.SaveData.BaseData.Name);
            Engine.Param.TrySetParameter("DevilName", Characters.CurrentRow().Spell);

            // Each branch maps the step the player returns from to the next one. Only the first
            // matching branch runs, which matters for Area: it appears twice below, first with a
            // save-count condition.
            if (!TutorialManager.IsCompleted)
            {
                // Suffix appended to the message code. It stays empty except in the Summons
                // branch.
                var code = string.Empty;
                if (TutorialManager.CurrentEqual(TutorialManager.Index.Introduction))
                {
                    // Returning from the introduction points the player at the gacha button.
                    TutorialManager.CurrentIndex = TutorialManager.Index.HomeGacha;
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.Gacha))
                {
                    // Example: with one saved summon the next step is Area; with none it is
                    // Summons.
                    TutorialManager.CurrentIndex = SummonCharacters.SaveData().Count > 0 ? TutorialManager.Index.Area : TutorialManager.Index.Summons;
                    if(TutorialManager.CurrentEqual(TutorialManager.Index.Area))
                    {
                        // Menu clicks are blocked while the area list opens. The Select_Area
                        // command turns the raycaster back on.
                        UIManager.MenuUiRaycaster.enabled = false;
                        if(FindObjectOfType<AreaList>() == null)
                        {
                            // Timer emits once after two seconds. Whether TakeWhile passes that
                            // value or stops on a found list, the chain completes. The completion
                            // handler checks again and opens the area list only if none exists
                            // yet.
                            Observable.Timer(System.TimeSpan.FromSeconds(2f))
                                .Select(_ => FindObjectOfType<AreaList>())
                                .TakeWhile(areaList => areaList == null)
                                .DoOnCompleted(() =>
                                {
                                    if(FindObjectOfType<AreaList>() == null)
                                    {
                                        AreaList.ShowContentsAsObservable().AsUnitObservable().Subscribe();
                                    }
                                }).Subscribe();
                        }
                    }
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.Area) && Areas.SaveData().Count > 0)
                {
                    // Reached only for the Area step once at least one area save exists. The
                    // unconditional Area branch further down handles the case with none.
                    TutorialManager.CurrentIndex = TutorialManager.Index.HomeSummons;
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.TapGame))
                {
                    // A positive SmallDevilChance count sends the player toward hell. A null
                    // record or a zero count sends them to the shop.
                    var smallDevilChancePoint = Items.FindSaveData(ItemID.SmallDevilChance);
                    TutorialManager.CurrentIndex = smallDevilChancePoint != null && smallDevilChancePoint.Count > 0 ? TutorialManager.Index.HomeHell : TutorialManager.Index.Shop;
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.HellGate))
                {
                    TutorialManager.CurrentIndex = TutorialManager.Index.HomeHell;
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.Hell) && Database.Instance.SaveData.BaseData.CharacterTicket == 3)
                {
                    // Hell moves on only when CharacterTicket is exactly 3. With any other count
                    // no branch matches, and the Hell step's own message code is opened again.
                    TutorialManager.CurrentIndex = TutorialManager.Index.HomeHell;
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.Shop))
                {
                    TutorialManager.CurrentIndex = TutorialManager.Index.HomeShop;
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.Area))
                {
                    // Same two-second open-if-missing check as in the Gacha branch, here for an
                    // Area step that has no area saved yet.
                    if (FindObjectOfType<AreaList>() == null)
                    {
                        UIManager.MenuUiRaycaster.enabled = false;
                        Observable.Timer(System.TimeSpan.FromSeconds(2f))
                            .Select(_ => FindObjectOfType<AreaList>())
                            .TakeWhile(areaList => areaList == null)
                            .DoOnCompleted(() =>
                            {
                                if (FindObjectOfType<AreaList>() == null)
                                {
                                    AreaList.ShowContentsAsObservable().AsUnitObservable().Subscribe();
                                }
                            }).Subscribe();
                    }
                }
                else if (TutorialManager.CurrentEqual(TutorialManager.Index.Summons))
                {
                    // This uses the most recently summoned character, if any: the Gacha step
                    // sends here also when none exists.
                    var summonCharaData = SummonCharacters.SaveData().LastOrDefault();
                    if (summonCharaData != null && summonCharaData.IsDispatched())
                    {
                        // A dispatched summon whose work is finished gives "_2"; one still working
                        // gives "_1". An undispatched or missing summon leaves the suffix empty.
                        code = summonCharaData.IsWorkFinished() ? "_2" : "_1";

                        // IsBackgroundEscape is turned on here only when the summon is already
                        // dispatched.
                        this.IsBackgroundEscape = true;
                    }
                    
                    // Opens the summon list after two seconds if none is present, mirroring the
                    // area-list check.
                    Observable.Timer(System.TimeSpan.FromSeconds(2f))
                        .Select(_ => FindObjectOfType<SummonList>())
                        .TakeWhile(summonList => summonList == null)
                        .DoOnCompleted(() =>
                        {
                            if (FindObjectOfType<SummonList>() == null)
                            {
                                SummonList.ShowContentsAsObservable().AsUnitObservable().Subscribe();
                            }
                        }).Subscribe();
                }                
                                
                // Reset before the message opens. PlayTutorial sets it again for each command that
                // has to wait.
                IsCommandWaiting = false;
                // Example: a Summons step with a finished, dispatched summon gives "Tutorial_",
                // then the step's integer value, then "_2".
                var messageCode = "Tutorial_" + (int)TutorialManager.CurrentIndex + code;
                Debug.Log(messageCode);
                OpenMessage(messageCode);
            }
        }

        /// <summary>
        /// Member names double as message codes, so Default is opened as "Default".
        /// </summary>
        private enum MessageCodes
        {
            Default,
            Summons,
            Areas,
        }

        private void OpenMessage(MessageCodes messageCode)
        {
            // Format "G" yields the member name rather than its number.
            OpenMessage(messageCode.ToString("G"));
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            // Every open starts with the Default talk.
            SelectMessage();
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Returns every home button to unit scale when the scene closes.
            _homeButtons.ToObservable().Subscribe(button => button.transform.localScale = Vector3.one);
        }

        /// <summary>
        /// 開始時アクティブになるおしゃべりを選択する
        /// </summary>
        private void SelectMessage()
        {
            OpenMessage(MessageCodes.Default);
        }

        /// <summary>
        /// Handles one Utage command. It marks the command and the scene as waiting, then branches
        /// on the Arg3 action. Most cases clear both flags once their condition is met, which lets
        /// the script go on. Next_Gacha, Finish and the Battle path of Next_Home do not clear them
        /// inside this method.
        /// </summary>
        private void PlayTutorial(AdvCommandSendMessageByName command)
        {
            IsCommandWaiting = command.IsWait = true;

            // A missing Arg3 reads as an empty string, matches no case, and leaves the command
            // waiting.
            switch(command.ParseCellOptional<string>(AdvColumnName.Arg3, string.Empty))
            {
                case "Next_Gacha":                    
                    _buttonsFrame.SetActive(true);
                    _homeButtons.ForEach(button =>
                    {
                        button.enabled = true;
                    });

                    // PickupButton highlights the named button, and the click subscription is kept
                    // in TutorialDisposable. The click only sets the Gacha step and resets the
                    // highlight; the command is not released here.
                    TutorialDisposable.Add(UIManager.PickupButton("btnGacha", false, true, true).OnClickAsObservable().Subscribe(_ =>
                    {
                        UIManager.ResetPickupUI();
                        TutorialManager.CurrentIndex = TutorialManager.Index.Gacha;
                    }));
                    break;
                case "Next_Area":                    
                    _buttonsFrame.SetActive(false);

                    // Polls every 10 frames until an AreaList exists and reports IsShown, then
                    // releases the script and turns on IsBackgroundEscape.
                    Observable.IntervalFrame(10)
                        .Select(_ => FindObjectOfType<AreaList>())
                        .TakeWhile(list => list == null || !list.IsShown)
                        .Delay(System.TimeSpan.FromSeconds(0.5f))
                        .DoOnCompleted(() =>
                        {
                            IsCommandWaiting = command.IsWait = false;
                            IsBackgroundEscape = true;
                        }).Subscribe();
                    break;
                case "Select_Area":
                    // Input comes back on here after the Gacha branch of OpenScene turned the
                    // raycaster off.
                    UIManager.MenuUiRaycaster.enabled = true;
                    IsBackgroundEscape = false;
                    // Targets the row whose area ID is 1 and highlights it.
                    var areaListRow = FindObjectsOfType<AreaListRow>().ToList().Find(row => row.AreaRow.Value.ID == 1);
                    UIManager.PickupUI(areaListRow, false, true);

                    // Waits until the player opens an area detail. TakeWhile ends on the first
                    // non-null AreaDetail.
                    Observable.IntervalFrame(10)
                        .Select(_ => FindObjectOfType<AreaDetail>())
                        .TakeWhile(detail => detail == null)
                        .DoOnCompleted(() =>
                        {
                            var areaList = FindObjectOfType<AreaList>();
                            // From then on, on each frame while the list is shown, reacts to the
                            // detail opening or closing. Opening clears the highlight; closing
                            // checks whether area 1 has been released.
                            areaList.UpdateAsObservable()
                            .Select(_ => FindObjectOfType<AreaDetail>())
                            .DistinctUntilChanged()
                            .Where(_ => areaList.IsShown)
                            .Subscribe(detail =>
                            {
                                if(detail != null)
                                {
                                    UIManager.ResetPickupUI();
                                    return;
                                }
                                var saveData = Areas.GetSaveData(areaListRow.AreaRow.Value.ID);
                                if (saveData != null && saveData.IsReleased())
                                {
                                // Area released: block menu clicks until the dialog that follows
                                // is gone, then restore input and resume.
                                UIManager.MenuUiRaycaster.enabled = false;
                                // DistinctUntilChanged reports each change of the current Dialog.
                                // The chain ends the first time a null reaches TakeWhile, half a
                                // second after that null was sampled.
                                areaList.UpdateAsObservable()
                                    .Select(__ => FindObjectOfType<Dialog>())
                                    .DistinctUntilChanged()
                                    .Delay(System.TimeSpan.FromSeconds(0.5f))
                                    .TakeWhile(dialog => dialog != null)
                                    .DoOnCompleted(() =>
                                    {
                                        UIManager.MenuUiRaycaster.enabled = true;
                                        IsBackgroundEscape = true;
                                        IsCommandWaiting = command.IsWait = false;
                                    }).Subscribe();
                                }
                                else
                                {
                                    // Not released yet: clicking the row reopens the detail, so
                                    // the step repeats until area 1 is released.
                                    areaListRow.GetComponent<Button>().onClick.Invoke();
                                }
                            });                            
                        }).Subscribe();
                    break;
                case "Close_Area":
                    IsBackgroundEscape = false;
                    IsCommandWaiting = command.IsWait = false;
                    // Closes the area list right after releasing the script.
                    FindObjectOfType<AreaList>().Dismiss();
                    break;                
                case "Next_Dispatch":
                    // Menu clicks are blocked while the home buttons come back and only the
                    // summons button is highlighted.
                    UIManager.MenuUiRaycaster.enabled = false;
                    _buttonsFrame.SetActive(true);
                    _homeButtons.ForEach(button => button.enabled = true);

                    // The button is looked up under the name "btnSammons". Its click sets the
                    // Summons step and resumes.
                    TutorialDisposable.Add(UIManager.PickupButton("btnSammons", false, true, true).OnClickAsObservable().Subscribe(_ =>
                    {
                        UIManager.ResetPickupUI();
                        TutorialManager.CurrentIndex = TutorialManager.Index.Summons;
                        IsCommandWaiting = command.IsWait = false;
                    }));
                    break;
                case "Open_Summons":                    
                    _buttonsFrame.SetActive(false);

                    // Polls every 10 frames until a SummonList exists, then resumes and turns on
                    // IsBackgroundEscape.
                    Observable.IntervalFrame(10)
                        .Select(_ => FindObjectOfType<SummonList>())
                        .TakeWhile(list => list == null)
                        .Delay(System.TimeSpan.FromSeconds(0.5f))
                        .DoOnCompleted(() =>
                        {
                            IsCommandWaiting = command.IsWait = false;
                            IsBackgroundEscape = true;
                        }).Subscribe();
                    break;
                case "Select_Summon":
                    UIManager.MenuUiRaycaster.enabled = true;
                    IsBackgroundEscape = false;
                    var summonList = FindObjectOfType<SummonList>();
                    // FindLast picks the last row found that has summon data, and the highlight
                    // moves to it.
                    var summonListRow = FindObjectsOfType<SummonListRow>().ToList().FindLast(row => row.SummonRow.Value != null);
                    UIManager.PickupUI(summonListRow, false, true);
                    // Checks every frame of the summon list until a DispatchList is shown, then
                    // highlights the last dispatch row for area 1.
                    summonList.UpdateAsObservable()
                        .Select(_ => FindObjectOfType<DispatchList>())
                        .TakeWhile(list => list == null || !list.IsShown)
                        .DoOnCompleted(() =>
                        {
                            var dispatchListRow = FindObjectsOfType<DispatchListRow>().ToList().FindLast(row => row.SummonDispatch.Value.AreaId == 1);
                            UIManager.PickupUI(dispatchListRow, false, true);
                            // Skip(1) drops the first sample, so only a later opening or closing
                            // of a DispatchDetail is handled. AddTo(this) ends the watch together
                            // with this component.
                            summonList.UpdateAsObservable()
                                .Select(_ => FindObjectOfType<DispatchDetail>())
                                .DistinctUntilChanged()
                                .Skip(1)
                                .Subscribe(detail =>
                                {
                                    if (detail != null)
                                    {
                                        UIManager.ResetPickupUI();
                                        return;
                                    }
                                    // After the detail closes, the script resumes only if the
                                    // newest summon is dispatched. Otherwise the dispatch row is
                                    // clicked to reopen the detail.
                                    var lastSummonData = SummonCharacters.SaveData().Last();
                                    if (lastSummonData != null && lastSummonData.IsDispatched())
                                    {
                                        IsBackgroundEscape = true;
                                        IsCommandWaiting = command.IsWait = false;
                                    }
                                    else
                                    {
                                        dispatchListRow.GetComponent<Button>().onClick.Invoke();
                                    }
                                }).AddTo(this);
                        }).Subscribe();
                    break;
                case "Timer_Summon":
                    IsBackgroundEscape = false;
                    // Highlights the last summon row with data and tracks that summon's save
                    // record.
                    var btnRow = FindObjectsOfType<SummonListRow>().ToList().FindLast(row => row.SummonRow.Value != null);
                    UIManager.PickupUI(btnRow, false, true);
                    var btn = btnRow.GetComponent<Button>();
                    var summonChara = SummonCharacters.FindSaveData(btnRow.SummonRow.Value.ID);
                    // Checks the summon every frame. Once its work is finished and no ItemDetail
                    // is open, it plays Home_Tutorial_5_2 and resumes.
                    this.UpdateAsObservable()
                        .Select(_ => summonChara.IsWorkFinished())
                        .TakeWhile(isFinished => !isFinished)
                        .DoOnCompleted(() =>
                        {
                            if(summonChara.IsWorkFinished() && FindObjectOfType<ItemDetail>() == null)
                            {
                                OpenMessage("Home_Tutorial_5_2");
                                IsCommandWaiting = command.IsWait = false;
                            }
                        }).Subscribe();

                    // ItemDetail watch: opening clears the highlight. On closing, a TimeSmooth
                    // count of zero resumes the script; otherwise the row is clicked again.
                    TutorialDisposable.Add(this.UpdateAsObservable()
                        .Select(__ => FindObjectOfType<ItemDetail>())
                        .DistinctUntilChanged()
                        .Skip(1)
                        .Subscribe(detail =>
                        {
                            if(detail != null)
                            {
                                UIManager.ResetPickupUI();
                                return;
                            }
                            if(Items.FindSaveData(ItemID.TimeSmooth).Count == 0)
                            {
                                IsCommandWaiting = command.IsWait = false;
                                return;
                            }
                            btn.onClick.Invoke();
                        }));
                    break;
                case "Reward_Summon":
                    var rewardSummonList = FindObjectOfType<SummonList>();
                    // Samples the list each frame once its contents are displayed. The chain
                    // completes when the list is shown, or earlier if a row with summon data is
                    // found while the list is not yet shown.
                    rewardSummonList.UpdateAsObservable()
                        .Select(_ => FindObjectOfType<SummonList>())
                        .Where(list => list.IsContentsDisplayed)
                        .TakeWhile(list => list == null || !list.IsShown)
                        .Select(_ =>
                        {
                            return FindObjectsOfType<SummonListRow>().ToList().FindLast(row => row.SummonRow.Value != null);
                        })
                        .TakeWhile(row => row == null)
                        .DoOnCompleted(() =>
                        {
                            IsBackgroundEscape = false;
                            var rewardRow = FindObjectsOfType<SummonListRow>().ToList().FindLast(row => row.SummonRow.Value != null);
                            var lastSummonData = SummonCharacters.SaveData().Last();
                            // If the work is finished, the row's reward button is highlighted and
                            // its click resumes the script. If not, the row itself is clicked.
                            if (lastSummonData.IsWorkFinished())
                            {
                                TutorialDisposable.Add(UIManager.PickupUI(rewardRow.ButtonRewardGet, false, true).OnClickAsObservable().Subscribe(_ =>
                                {
                                    UIManager.ResetPickupUI();
                                    IsCommandWaiting = command.IsWait = false;
                                    IsBackgroundEscape = true;
                                }));
                            }
                            else
                            {
                                rewardRow.GetComponent<Button>().onClick.Invoke();
                            }
                        }).Subscribe();
                    break;

                case "Next_TapGame":
                    IsBackgroundEscape = false;
                    _buttonsFrame.SetActive(true);
                    _homeButtons.ForEach(button =>
                    {
                        button.enabled = true;
                    });
                    // Zeroes the tap game's local actor and treasure counters before the player
                    // enters it.
                    ActorFactoryModule.LocalSdActorCount = 0;
                    ActorFactoryModule.LocalTreasureBlueCount = 0;
                    ActorFactoryModule.LocalTreasureRedCount = 0;
                    TutorialDisposable.Add(UIManager.PickupButton("btnTapGame", false, true, true).OnClickAsObservable().Subscribe(a =>
                    {
                        TutorialManager.CurrentIndex = TutorialManager.Index.TapGame;
                        UIManager.ResetPickupUI();
                        _buttonsFrame.SetActive(false);
                        // Clears the scenario graphics before the scene changes.
                        Engine.GraphicManager.Clear();

                        // After a one-second delay, polls every 10 frames and resumes once
                        // UIManager.EventSystemEnable turns true.
                        Observable.IntervalFrame(10)
                        .Delay(System.TimeSpan.FromSeconds(1f))
                        .TakeWhile(_ => !UIManager.EventSystemEnable)
                        .DoOnCompleted(() =>
                        {
                            IsCommandWaiting = command.IsWait = false;
                        }).Subscribe();
                    }));
                    break;
                case "Wait_Tap":
                    // Container.Bind yields each module for TapGameManager. These two
                    // subscriptions switch on spawning and movement.
                    TutorialDisposable.Add(Container.Bind<TapGameManager, SdSpawnerModule>(this)
                        .Subscribe(m =>
                        {
                            m.CanSpawn.SetValueAndForceNotify(true);
                        }));
                    TutorialDisposable.Add(Container.Bind<TapGameManager, ActorFactoryModule>(this)
                        .Subscribe(m =>
                        {
                            m.CanMoving.SetValueAndForceNotify(true);
                        }));
                    // At one second a single character is spawned. At one and a half seconds the
                    // script resumes and spawning is switched off.
                    Observable.Timer(System.TimeSpan.FromSeconds(1))
                        .DoOnCompleted(() =>
                        {
                            Container.Bind<TapGameManager, ActorFactoryModule>(this).Subscribe(m =>
                            {
                                m.SpawnCharacter(false);
                            });
                        }).Subscribe();
                    Observable.Timer(System.TimeSpan.FromSeconds(1.5f))
                        .DoOnCompleted(() =>
                        {
                            IsCommandWaiting = command.IsWait = false;
                            Container.Bind<TapGameManager, SdSpawnerModule>(this)
                            .Subscribe(m =>
                            {
                                m.CanSpawn.SetValueAndForceNotify(false);
                            });
                        }).Subscribe();
                    break;
                case "Take_Tap":
                    // Holds only the point-event subscription, so it can be dropped after its
                    // first event.
                    var compositeDisposable = new CompositeDisposable();
                    TutorialDisposable.Add(Container.Bind<TapGameManager, SdSpawnerModule>(this)
                        .Subscribe(m =>
                        {
                            m.CanSpawn.SetValueAndForceNotify(true);
                        }));
                    TutorialDisposable.Add(Container.Bind<TapGameManager, PointModule>(this)
                        .Subscribe(module =>
                        {
                            // The first character point event resumes the script, stops spawning
                            // and disposes the composite, so later events do nothing.
                            var disposable = module.CharacterPointEventer.OnEventAsObservable.Subscribe(_ =>
                            {
                                IsCommandWaiting = command.IsWait = false;

                                Container.Bind<TapGameManager, SdSpawnerModule>(this)
                            .Subscribe(m =>
                            {
                                m.CanSpawn.SetValueAndForceNotify(false);

                                compositeDisposable.Dispose();
                            });
                            });
                            compositeDisposable.Add(disposable);
                        }));
                    break;
                case "Push_Fever":
                    // Highlights FeverButton. The returned object is used below to press it again.
                    var btnFever = UIManager.PickupButton("FeverButton", false, true, false);
                    TutorialDisposable.Add(Container.Bind<TapGameManager, SdSpawnerModule>(this)
                        .Subscribe(m =>
                        {
                            m.CanSpawn.SetValueAndForceNotify(true);
                        }));
                    // ItemDetail watch: opening clears the highlight. Closing either waits out
                    // fever time or presses the fever button again.
                    TutorialDisposable.Add(this.UpdateAsObservable()
                        .Select(__ => FindObjectOfType<ItemDetail>())
                        .DistinctUntilChanged()
                        .Skip(1)
                        .Subscribe(detail =>
                        {
                            if (detail != null)
                            {
                                UIManager.ResetPickupUI();
                                return;
                            }
                            TutorialDisposable.Add(Container.Bind<TapGameManager, SdSpawnerModule>(this)
                        .Subscribe(m =>
                        {
                            if (m.IsFeverTime.Value)
                            {
                                // Polls every 10 frames while fever lasts. Once it ends the script
                                // resumes and spawning stops.
                                Observable.IntervalFrame(10)
                            .TakeWhile(__ => m.IsFeverTime.Value)
                            .Delay(System.TimeSpan.FromSeconds(0.5f))
                            .DoOnCompleted(() =>
                            {
                                IsCommandWaiting = command.IsWait = false;

                                TutorialDisposable.Add(Container.Bind<TapGameManager, SdSpawnerModule>(this)
                            .Subscribe(spawner =>
                            {
                                spawner.CanSpawn.SetValueAndForceNotify(false);
                            }));
                            }).Subscribe();
                            }
                            else
                            {
                                btnFever.GetComponent<Button>().onClick.Invoke();
                            }
                        }));
                        }));
                    break;
                case "Next_Gate":
                    _buttonsFrame.SetActive(true);
                    _homeButtons.ForEach(button => button.enabled = true);

                    // btnHell is looked up by name. Its click sets HellGate, then waits for the
                    // event system the same way Next_TapGame does.
                    TutorialDisposable.Add(UIManager.PickupUI(GameObject.Find("btnHell").GetComponent<Button>(), false, true).OnClickAsObservable().Subscribe(_ =>
                    {
                        TutorialManager.CurrentIndex = TutorialManager.Index.HellGate;
                        UIManager.ResetPickupUI();
                        Observable.IntervalFrame(10)
                        .Delay(System.TimeSpan.FromSeconds(1f))
                        .TakeWhile(__ => !UIManager.EventSystemEnable)
                        .DoOnCompleted(() =>
                        {
                            IsCommandWaiting = command.IsWait = false;
                        }).Subscribe();
                    }));
                    break;
                case "Next_Shop":
                    // Every home button is disabled, and then only the shop button is turned back
                    // on.
                    _homeButtons.ForEach(button => button.enabled = false);
                    var shopBtn = GameObject.Find("btnShop").GetComponent<Button>();
                    shopBtn.enabled = true;
 
                    TutorialDisposable.Add(UIManager.PickupUI(shopBtn, false, true).OnClickAsObservable().Subscribe(_ =>
                    {
                        TutorialManager.CurrentIndex = TutorialManager.Index.Shop;
                        UIManager.Footer.SetEnable(false);
                        UIManager.ResetPickupUI();
                        _buttonsFrame.SetActive(false);
                        
                        var shopCompositeDisposable = new CompositeDisposable();
                        // Watches for the shop list to appear. The first non-null change resumes
                        // the script and disposes the watch.
                        var disposable = WatchTargetTypeOfObservable<ShopList>().Subscribe(shopList =>
                            {
                                if(shopList != null)
                                {
                                    IsBackgroundEscape = true;
                                    UIManager.ResetPickupUI();
                                    IsCommandWaiting = command.IsWait = false;
                                    shopCompositeDisposable.Dispose();
                                }
                            });
                        shopCompositeDisposable.Add(disposable);
                    }));
                    break;
                case "Open_Shop":
                    // Re-enables the menu canvas and resumes at once.
                    UIManager.MenuUiCanvas.enabled = true;
                    IsCommandWaiting = command.IsWait = false;
                    break;
                case "Next_BattleEntrance":
                    _homeButtons.ForEach(button => button.enabled = false);
                    _buttonsFrame.SetActive(true);
                    var battleButton = GameObject.Find("btnBattle").GetComponent<Button>();
                    battleButton.enabled = true;

                    TutorialDisposable.Add(UIManager.PickupUI(battleButton, false, true).OnClickAsObservable().Subscribe(_ =>
                    {
                        // Money is topped up only at or below 1000: 600 becomes 1600, 1000 becomes
                        // 2000, and 1001 is left unchanged.
                        if(Database.Instance.SaveData.BaseData.Money <= 1000)
                        {
                            Database.Instance.SaveData.BaseData.Money += 1000;
                        }

                        TutorialManager.CurrentIndex = TutorialManager.Index.Battle;
                        UIManager.Footer.SetEnable(false);
                        UIManager.ResetPickupUI();
                        IsCommandWaiting = command.IsWait = false;
                    }));
                    break;
                case "Next_Battle":
                    // Loads the Slot scene. Afterwards the sprite and UI cameras get depths 11 and
                    // 12, and the slot canvas raycaster is turned off so the machine cannot be
                    // used before Play_Battle.
                    UIManager.LoadSceneAnimateAsObservable("Slot").DoOnCompleted(() =>
                    {
                        SpriteCamera.depth = 11;
                        UiCamera.depth = 12;
                        IsCommandWaiting = command.IsWait = false;
                        GameObject.Find("SlotCanvas").GetComponent<GraphicRaycaster>().enabled = false;
                    }).Subscribe();
                    break;
                case "Play_Battle":
                    GameObject.Find("SlotCanvas").GetComponent<GraphicRaycaster>().enabled = true;

                    var controller = FindObjectOfType<SlotMachineController>();

                    // Waits until Rotate reaches at least 5 and the machine is fully stopped.
                    // After four spins, or while the fifth is still turning, polling goes on.
                    Observable.IntervalFrame(10)
                        .Delay(System.TimeSpan.FromSeconds(1f))
                        .TakeWhile(_ => controller.Settings.Rotate < 5 || controller.State != MachineState.AllStoped)
                        .DoOnCompleted(() =>
                        {
                            GameObject.Find("SlotCanvas").GetComponent<GraphicRaycaster>().enabled = false;
                            IsCommandWaiting = command.IsWait = false;
                        })
                        .Subscribe();
                    break;
                case "Present":
                    var presentCode = command.ParseCellOptional<string>(AdvColumnName.Arg4, string.Empty);
                    // Only the Spirit present adds 2000 money. Any other Arg4 just resumes.
                    if(presentCode.Equals("Spirit"))
                    {
                        Database.Instance.SaveData.BaseData.Money += 2000;
                    }
                    IsCommandWaiting = command.IsWait = false;
                    break;
                case "Finish":
                    // Marks the tutorial complete and reloads Home. The command is not released
                    // here.
                    TutorialManager.CurrentIndex = TutorialManager.Index.Complete;

                    Engine.GraphicManager.Clear();

                    UIManager.CleanLoadSceneAsObservable("Home").Subscribe();
                    break;
                case "Next_Home":
                    // What happens on returning home depends on the current step. An index not
                    // listed here changes nothing.
                    if(TutorialManager.CurrentIndex == TutorialManager.Index.Summons)
                    {
                        IsBackgroundEscape = false;
                        IsCommandWaiting = command.IsWait = false;
                        TutorialManager.CurrentIndex = TutorialManager.Index.HomeTapGame;

                        FindObjectOfType<SummonList>().Dismiss();
                    }
                    else if(TutorialManager.CurrentIndex == TutorialManager.Index.TapGame)
                    {
                        IsBackgroundEscape = false;
                        TutorialManager.CurrentIndex = TutorialManager.Index.HomeHell;

                        var backUi = FindObjectOfType<BackUi>();
                        // For TapGame the script resumes only inside the BackUi callback, which
                        // also records Home as the current scene.
                        backUi.OnClick(()=>
                        {
                            IsCommandWaiting = command.IsWait = false;
                            UIManager.CurrentSceneName = "Home";
                        });
                    }
                    else if(TutorialManager.CurrentIndex == TutorialManager.Index.Shop)
                    {
                        IsBackgroundEscape = false;
                        IsCommandWaiting = command.IsWait = false;
                        TutorialManager.CurrentIndex = TutorialManager.Index.HomeBattle;
                        // Switches the footer buttons before the shop list is dismissed.
                        UIManager.Footer.ChangeButton();
                        FindObjectOfType<ShopList>().Dismiss();
                    }
                    else if(TutorialManager.CurrentIndex == TutorialManager.Index.Battle)
                    {
                        IsBackgroundEscape = false;
                        UIManager.Footer.SetEnable(true);

                        // Restores the camera depths raised by Next_Battle.
                        SpriteCamera.depth = 0;
                        UiCamera.depth = 0.5f;

                        // Disposes every subscription collected in TutorialDisposable over the
                        // tutorial.
                        TutorialDisposable.Dispose();

                        FindObjectOfType<JALRERA.Slot.SlotMachine>().Finish();
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Polls every 10 frames for an object of T and reports only changes. The first sample is
        /// skipped, so the object present when the watch starts is not reported, while a later
        /// change to null is.
        /// </summary>
        private IObservable<T> WatchTargetTypeOfObservable<T>() where T : UnityEngine.Object
        {
            return Observable.IntervalFrame(10).Select(_ => FindObjectOfType<T>()).DistinctUntilChanged().Skip(1).Do(target => { });
        }



    }
}
