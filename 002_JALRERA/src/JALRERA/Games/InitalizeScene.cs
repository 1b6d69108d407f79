/*
 * Drives the app's first screen. A startup chain runs the terms-of-service check and fades in the
 * splash, then authenticates. It then calls InitializeData, which shows the version and user ID
 * and loads master data before the start and restore buttons appear. Start chains auth, save-data
 * setup and a debug tutorial prompt, then loads Loadings, the server save data, the script engine
 * and finally Home, where IsDataInitialized is set true. The restore and copy-ID buttons are side
 * paths that reuse the auth observable.
 */
using System;
using JALRERA.Manager;
using JALRERA.Scripts.Network;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using PrimeFramework.Semantic;
using JALRERA.Slot;
using TMPro;
using Utage;

namespace JALRERA.Games
{
    /// <summary>
    /// アプリ初期化処理
    /// </summary>
    public class InitalizeScene : BaseScene
    {
        /// <summary>
        /// The splash is made transparent in OnStart and faded in by the startup chain. Every 0.025
        /// s a running sum of 1 to 100 is divided by 100, so alpha climbs from 0.01 to 1.0 over
        /// about 2.5 s.
        /// </summary>
        [SerializeField] private RawImage _imgSplash;
        
        [SerializeField] private Button _btnStart;
        [SerializeField] private Button _btnChange;
        [SerializeField] private TextMeshProUGUI _txtAppVersion;
        
        [SerializeField] private TextMeshProUGUI _txtUserID;
        [SerializeField] private Button _btnUserID;
        
        [SerializeField] private AdvEngineStarter _engineStarter;
        public TextMeshProUGUI _txtStart;
        public TextMeshProUGUI _txtInheritSetting;

        protected override void OnStart()
        {
            base.OnStart();
            // This stays false until the Home load at the end of the Start chain completes.
            SystemManager.IsDataInitialized = false;
            AnalyticsManager.ContentScreen("初期", "InitalizeScene");
            // バックアップデータチェック
            AppSettings.SetUp();
            
            // Localize
            _txtStart.SetTextKey("Start");
            _txtInheritSetting.SetTextKey("InheritSetting");
            
            _imgSplash.SetColorAlpha(0);
            _imgSplash.gameObject.SetActive(true);
            _txtUserID.gameObject.SetActive(true);
            _txtAppVersion.gameObject.SetActive(true);
            
            // The labels stay empty and copying stays disabled until InitializeData receives a
            // login.
            _txtAppVersion.text = _txtUserID.text = string.Empty;
            _btnUserID.interactable = false;

            // When the device-change panel closes, the ID label is rewritten from the uid of the
            // current auth token.
            _btnChange.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SoundManager.PlaySE("OK");
                    AnalyticsManager.SelectContent("ボタン","復元");
                    TweenBaseObject<DeviceChangePanel>.ShowContentsAsObservable(null)
                        .Subscribe(panel =>
                        {
                            Debug.Log("Panel:" + panel);
                            AnalyticsManager.ContentScreen("機種変更:復元","DeviceChangePanel");
                            panel.OnCloseComplete +=()=>
                            {
                                AnalyticsManager.ContentScreen("設定","OptionScene");
                                ApiManager.AuthAsObservable.Subscribe(api =>
                                {
                                    _txtUserID.text = "ID: " + api.Token.GetUid();
                                });
                            };
                        });
                });
            
            // Copying needs the auth result, so it waits on AuthAsObservable before writing the
            // uid to the clipboard and confirming.
            _btnUserID.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SoundManager.PlaySE("Select");
                    AnalyticsManager.SelectContent("ボタン","UserId コピー");
                    ApiManager.AuthAsObservable.Subscribe(api =>
                    {
                         //ユーザーIDをコピペしておく
                        UniClipboard.SetText(api.Token.GetUid());
                                
                        Dialog.OpenAsObservable(DialogStyle.OK, "CopyUserID".ReturnTextKey()).Subscribe();
                    });
                });
            
            _btnStart.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SoundManager.PlaySE("OK");
                    AnalyticsManager.SelectContent("ボタン","スタート");
                    // Disabling the button component blocks a second tap from starting a second
                    // chain. Nothing in this scene turns it back on, even if a step fails.
                    _btnStart.enabled = false;
                    _engineStarter.ServerUrl = AppSettings.Utage.Path;
                    // Concat starts each step only after the previous one completes: auth, then
                    // save-data setup, then the debug prompt. DoOnCompleted runs only if all three
                    // complete, so an error at any step stops the move to the next scene.
                    ApiManager.AuthAsObservable.AsUnitObservable()
                        .Concat(Database.InitializeSaveDataAsObservable().AsUnitObservable())
                        .Concat(DebugConformAsObservable())
                        .DoOnCompleted(() =>
                        {
                            // A save that is not registered marks a first launch for analytics.
                            if (!Database.Instance.SaveData.IsRegister())
                            {
                                AnalyticsManager.FirstStart();
                            }
                            
                            UIManager.ShowFooterArea();
                            
                            // Where drops every item from the Loadings load unless the engine
                            // exists and has finished boot loading, but that load's completion
                            // still lets the next stage start. The order is fetching the server
                            // save into the local save data, loading the engine, then loading
                            // Home.
                            UIManager.LoadSceneAnimateAsObservable("Loadings")
                                .Where(__ => Engine != null && !Engine.IsWaitBootLoading)
                                .Concat(
                                    ApiManager.AuthAsObservable
                                        .SelectMany(api =>
                                        api.User.GetSaveDataAsObservable(Database.Instance.SaveData))
                                )
                                .Concat(
                                    _engineStarter.LoadEngineAsync(()=>
                                    {
                                        // The failure callback only logs.
                                        Debug.Log("Load Failed");
                                    }).ToObservable().AsUnitObservable()
                                )                                
                                .Concat(
                                    UIManager.LoadSceneAnimateAsObservable("Home")
                                        .DoOnCompleted(() =>
                                        {
                                            Debug.Log("Initialize → Home");
                                            SystemManager.IsDataInitialized = true;
                                            SoundManager.PlayBGM("Home");
                                            AdManager.ShowBannerAD(AdNetwork.Lottery, BannerPosition.Bottom, true);
                                        })
                                )
                                .Subscribe();
                        })
                        .Subscribe();
                });
            
            // 利用規約確認
            ReviewTermsOfServiceAsObservable()
                .AsUnitObservable()
                .Concat(
                    Observable.Interval(TimeSpan.FromSeconds(0.025f))
                        .Select(_ => 1.0f)
                        .Scan((x, y) => x + y).Take(100)
                        .Do(alpha => _imgSplash.SetColorAlpha(alpha/100))
                        .AsUnitObservable()
                )
                .Concat(
                    ApiManager.GetApiModule
                        .SelectMany(module => 
                                        module.AuthAsObservable()
                                        .Do(InitializeData)
                        )
                        .AsUnitObservable()
                )
                .DoOnCompleted(()=>{}) 
                .Subscribe();
        }


        /// <summary>
        /// Runs once for each auth result in the startup chain. It fills the labels, enables
        /// copying and records the login. The start button, and the restore button when restoring
        /// is allowed, are shown only after master data finishes loading.
        /// </summary>
        private void InitializeData(Api api)
        {
            // ユーザーIDの取得
            var uuid = api.Token.GetUid();
            var isNewUser = api.Token.IsNewUser;

            _txtAppVersion.text = AppData.APP_BUNDLE_VERSION;
            _txtUserID.text = "ID: " + uuid;
            _btnUserID.interactable = true;

            Debug.LogFormat("ログインしました: \nUserId: {0}, NewUser: {1}",uuid, isNewUser);

            AnalyticsManager.Login();

            Database.InitializeMasterDataAsObservable()
                .DoOnCompleted(() =>
                {
                    Debug.Log("DataManager.InitializeMasterDataAsObservable: Complete");
                    _btnStart.gameObject.SetActive(true);
                    //セーブデータ移行が出来る場合は表示する。
                    _btnChange.gameObject.SetActive(AppSettings.CanRestorationSaveData);
                })
                .Subscribe();
        }
        
        

        

        /// <summary>
        /// Completes at once in non-debug builds or after the tutorial is done. Otherwise it stays
        /// open until either dialog button is pressed, which holds the Start chain at this step.
        /// The dialog's subscription is returned as this observable's disposable.
        /// </summary>
        private static IObservable<Unit> DebugConformAsObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                // デバッグ時、および, チュートリアル未了の時のみ確認を表示する
                if (!AppSettings.IsDebugBuild ||
                    TutorialManager.IsCompleted)
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }

                // チュートリアルのスキップ確認
                return Dialog.OpenAsObservable(Dialog.Style.None)
                    .Do(dialog =>
                    {
                        // The dialog is opened with Style.None and then set to YesNo and given its
                        // title.
                        dialog.DialogStyle = JALRERA.UI.DialogStyle.YesNo;
                        dialog.TitleText = "TutorialSkip".ReturnTextKey();
                        // Yes changed only a local-save value that this game does not keep; both
                        // answers go on with the start, the tutorial's step unchanged.
                        dialog.YesButtonOnClickAsObservable()
                            .Subscribe(_ => observer.OnCompleted());
                        
                        dialog.NoButtonOnClickAsObservable()
                            .Subscribe(_ => observer.OnCompleted());
                    })
                    .Subscribe();
            });
        }

        /// <summary>
        /// 利用規約の確認
        /// </summary>
        private static IObservable<Unit> ReviewTermsOfServiceAsObservable()
        {
            // Returns an empty observable when the terms are already accepted, so the startup
            // chain moves straight on. Otherwise Yes completes, No shows the must-agree notice and
            // asks again, and the view button shows the terms and asks again. Only a Yes ends the
            // loop, after which the completion handler below records agreement.
            if (AppConfig.IsAgreeTermOfService) return Observable.Empty<Unit>();

            return Dialog.OpenAsObservable(Dialog.Style.ReviewTermsOfService)
                .SelectMany(dialog =>
                {
                    // The recursive branches pass this same observer to Subscribe, so the outer
                    // flow completes only when a nested review completes.
                    return Observable.Create<Unit>(observer =>
                    {
                        // まだ見ていない
                        dialog.YesButtonOnClickAsObservable()
                            .Subscribe(_ => observer.OnCompleted());
                        
                        // 同意できない
                        dialog.NoButtonOnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                // Refusing shows the must-agree notice and then restarts the
                                // review from the top. IsAgreeTermOfService is still false here,
                                // so the dialog opens again.
                                Dialog.OpenAsObservable(Dialog.Style.MustTermsOfService)
                                    .AsUnitObservable()
                                    .Concat(ReviewTermsOfServiceAsObservable())
                                    .Subscribe(observer);
                            });
                        
                        // 閲覧する
                        dialog.OtherButtonOnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                // After the terms panel closes the review dialog reopens, because
                                // agreement has not been recorded yet.
                                TermsPanel.ShowAsObservable(TermsPanel.Style.TermsOfService)
                                    .Concat(ReviewTermsOfServiceAsObservable().AsUnitObservable())
                                    .Subscribe(observer);
                                
                            });
                        
                        return Disposable.Empty;
                    });
                })
                .DoOnCompleted(() => AppConfig.IsAgreeTermOfService = true);
        }
    }
}
