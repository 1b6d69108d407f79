/*
 * Gathers app-wide services on one object: frame-rate setup, the back-key quit dialog, local
 * notification scheduling and cancelling, screen capture to a texture, the in-app review campaign,
 * and support contact by mail, web form or info page. Most members are static and reach other
 * managers such as ApiManager, AnalyticsManager, Dialog and AppConfig directly; only Start and
 * Update depend on this component being in the scene. Flows that need the user id wait on
 * ApiManager.AuthAsObservable and do their work inside it. The review flow returns an observable
 * that completes once the user has finished with its dialogs.
 */
using System;
using UnityEngine;

namespace JALRERA.Manager
{

	using JALRERA.UI;
	using JALRERA.Games;
	using JALRERA.Utility;
    using UniRx;

    public class SystemManager : SingletonMonoBehaviour<SystemManager>
    {
		/// <summary>
		/// Both events start with a default handler. For a multicast Func, Invoke returns only the
		/// last added handler's result, so the most recent subscriber to QuitCheckHandler alone
		/// decides whether the quit dialog opens; while nobody has subscribed, the default true
		/// applies.
		/// </summary>
		public static event System.Func<bool> CloseDetailDalogHandler = ()=>{ return false;};
		public static event System.Func<bool> QuitCheckHandler = () => { return true; };

        public static bool HasNetworkConnection()
        {
            // This reports only whether a network route exists, not whether a server answers.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool IsDataInitialized = false;


		public static void ChangeFrameRate(FrameRate rate)
		{
			// Both cases target 30 fps. Row turns VSync off so targetFrameRate governs the pace,
			// while High sets vSyncCount to 1, under which Unity ignores targetFrameRate and
			// follows the display refresh.
			switch (rate) {
				case FrameRate.Row:
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = 30;
				break;
				case FrameRate.High:
				QualitySettings.vSyncCount = 1;
				Application.targetFrameRate = 30;
				break;
			}
		}

        void Start()
        {
			ChangeFrameRate(FrameRate.High);
			// Clears notifications still pending from earlier runs, but only when notifications
			// are permitted.
			AllResetLocalNotification();

			AndroidNativeUtility.OnPackageCheckResult += OnPackageCheckResult;
		}

        /// <summary>
        /// アプリが有効だとき
        /// </summary>
        void OnEnable()
        {
        }

        /// <summary>
        /// アプリが無効になったとき
        /// </summary>
        void OnDisable()
        {
        }

        void OnApplicationPause(bool pauseStatus)
        {
        }

        void Update()
        {
            // On Android the back button arrives as Escape.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
				Debug.Log("KeyCode.Escape");

                if (QuitCheckHandler.Invoke())
                {
					ShowQuitDialog();
                }
            }
        }

        //
        // アプリ終了確認
        //
        static void ShowQuitDialog()
        {
			// The session flag is set false while the dialog is open and set back to true on No;
			// Yes quits without resetting it.
			AnalyticsManager.SessionStart(false);

			var title = $"{AppData.APP_NAME_FULL} を\n終了しますか？";

			Dialog.Open(DialogStyle.YesNo, title, dialog => {
			    dialog.YesButtonOnClickAsObservable()
			    .Subscribe(_ => {
					Application.Quit();
                });
				dialog.NoButtonOnClickAsObservable()
			    .Subscribe(_ => {
					AnalyticsManager.SessionStart(true);
                });
            });
        }

        /// <summary>
        /// Twitter Open
        /// </summary>
		public static void OpenTwitter(string url)
		{
			CantSchemeOpenTwitter(url);
		}

		public static void CantSchemeOpenTwitter(string url)
		{
			// Opens the web page only when given exactly the scheme constant; any other url is
			// ignored.
			if (url == AppData.SCHEME_TWITTER) {
				Application.OpenURL(AppData.URL_TWITTER);
			}
		}

		void OnPackageCheckResult(AN_PackageCheckResult result) 
		{
			if (result.IsSucceeded) {
				var packName = result.packageName;
			}
		}

		#region Notification

		static void NotificationScheduling()
        {
			Notifications.Days()
			.ToObservable()
			.Select(day => {
	            // For each day value, picks one random message among the current character's rows
	            // with that day.
	            return Notifications.FindAllWithCurrentCharacter().FindAll(r => (r.Days == day)).RandomGet();
            }).Subscribe(row => {
                // The delay is in seconds: Days hours, times 24 outside debug builds. For example,
                // Days 3 gives 259200 s in release and 10800 s in debug; the title is the current
                // character's name.
                AddLocalNotification(Characters.CurrentRow().Name, row.Message, row.Days * 60 * 60 * ( AppSettings.IsDebugBuild ? 1 : 24 ));
			});
		}

		public static void AddLocalNotification(string title, string message, int seconds)
		{
        	AndroidNotificationManager.Instance.ScheduleLocalNotification (title, message, seconds);
		}

        static void NotificationSetUp(bool isOn)
        {
            if (IsDataInitialized && TutorialManager.IsCompleted && AppConfig.IsNotificationPermitted) {
            }
        }

		public static void AllResetLocalNotification()
		{
		    if (AppConfig.IsNotificationPermitted) {
		    	AndroidNotificationManager.Instance.CancelAllLocalNotifications ();
			}
		}

        /// <summary>
        /// 通知パーミッションのリクエスト
        ///  チュートリアル完了の時にも要求するため念のため…
        /// </summary>
        public static void RequestNotificationPermissions()
        {
			if(!AppConfig.IsNotificationPermitted) {
				AppConfig.IsNotificationPermitted = true;
				PermissionsManager.Instance.RequestPermissions(AN_Permission.ACCESS_DOWNLOAD_MANAGER);
			}
        }

		#endregion


        #region SCREEN_CAPTURE
        /// <summary>
        /// Screen保存されているか判定
        /// </summary>

		static IObservable<Texture2D> LoadingScreenCaptureAsObservable(string fileName)
		{
			return Observable.Create<Texture2D>(observer =>
            {
                // Reads the saved capture from local storage through WWW's cache loader with
                // version 0.
                var www = WWW.LoadFromCacheOrDownload("file://" + ScreenCapturePath(fileName), 0);

				// Polls once per frame until loading ends, then emits the texture a single time; a
				// null texture is filtered out, so the observer simply completes with no value.
				return Observable.IntervalFrame(1)
				.SkipWhile(_ => !www.isDone).Take(1)
                .Select(_ => {
					return www.texture;
                })
                .Where(tex => (tex != null) )
                .Subscribe(observer);
            });
		}

		public static IObservable<Texture2D> TakeScreenCaptureAsObservable(string fileName)
		{
			return Observable.Create<Texture2D>(observer =>
            {
                // The 0.1 s wait and the switch to end of frame make ReadPixels run after the
                // frame has rendered.
                return Observable.Timer(TimeSpan.FromSeconds(0.1f))
                .ObserveOnMainThread(MainThreadDispatchType.EndOfFrame).DoOnCompleted(()=>{
					// ReadPixels counts y from the bottom, so a rect starting at y 167 leaves out
					// the bottom 167 pixel rows; on a 1920-high screen, for example, the texture
					// is 1753 rows tall.
					var tex = new Texture2D(Screen.width, Screen.height - 167);
					tex.ReadPixels(new Rect(0, 167, Screen.width, Screen.height - 167), 0, 0);
					tex.Apply();

					// Each subscription creates a new texture, which the subscriber then owns.
					observer.OnNext(tex);
                    observer.OnCompleted();
                }).Subscribe();
            });
		}

        static string ScreenCapturePath(string name)
        {
            var path = string.Empty;

            // iOS and Android share the persistent data path; every other platform uses
            // DataPath.BaseDirectory, and all of them place the file under datas.
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    path = Application.persistentDataPath + "/datas/" + name;
                    break;
                case RuntimePlatform.Android:
					path = Application.persistentDataPath + "/datas/" + name;
                    break;
                default:
                    path = DataPath.BaseDirectory() + "/datas/" + name;
                    break;

            }
            return path;
        }
        #endregion Screen Capture




		#region CampaignReview


		/// <summary>
		/// アプリレビュー（報酬）キャンペーンを促せる時可否
        /// </summary>
        /// <returns><c>true</c>, if provide app review reward was cand, <c>false</c> otherwise.</returns>
		/// <param name="currentLevel">Current level.</param>
        /// <param name="maxLevel">Max level.</param>
		public static bool CanProvideAppReviewReward(int currentLevel, int maxLevel = 100)
        {
	        // Returns true when the stored level is at most maxLevel and at most currentLevel, and
	        // then stores currentLevel, so the check has a side effect. For example, with stored
	        // 10 and current 12 it returns true and stored becomes 12; a later call at 11 returns
	        // false, and one at 12 returns true again.
	        if (AppConfig.ReviewLevel <= maxLevel)
	        {
	    		if (AppConfig.ReviewLevel <= currentLevel)
	    		{
					// 一回更新
	    			AppConfig.ReviewLevel  = currentLevel;

					return true;
	   			}
	    	}
	        return false;
        }

		public static IObservable<Unit> ShowProvideAppReviewAsObservable(int enqueteId) 
        {
			// The level check runs when this method is called, not on subscribe, so ReviewLevel
			// changes even if the result is never subscribed.
			if (SystemManager.CanProvideAppReviewReward(Characters.CurrentData().ScenarioLevel, 100))
			{
                var enquete = Enquetes.FindMaster(enqueteId);
				var userEnquete = Enquetes.FindSaveData(enqueteId);

				if (enquete != null) 
                {
                    // The dialog is offered when the user has no saved answer, or has one still
                    // flagged for display whose count is below the master's MaxCount.
                    if (userEnquete == null || userEnquete.DispFlg)
				    {
						if (userEnquete == null || (enquete.MaxCount > userEnquete.Count)) {
							// Whichever button ends the flow completes the caller's observable; it
							// never emits a value.
							return Observable.Create<Unit>(observer => {
								return Dialog.OpenAsObservable(Dialog.Style.AppReview)
							    .Subscribe(dialog =>
							    {
							        dialog.OtherButtonOnClickAsObservable()
							        .Subscribe(_ =>
							        {
							            // OKを押下したときのSE
							            SoundManager.PlaySE("OK");
							            
										// The other button sends a feedback mail and records
										// answer 0.
										SystemManager.SendMail("ご意見・ご要望");
										
										ApiManager.AuthAsObservable
										.SelectMany(api => api.Enquete.SaveUserEnqueteAsObservable(enqueteId, 0))
										.Subscribe();

                                        observer.OnCompleted();
							        });
							        // Declining also records answer 0.
							        dialog.NoButtonOnClickAsObservable()
							        .Subscribe(_ =>
							        {	        
										// レビュー今はしない押下→無操作
										ApiManager.AuthAsObservable                                        
										.SelectMany(api => api.Enquete.SaveUserEnqueteAsObservable(enqueteId, 0))
										.Subscribe();
							
                                        observer.OnCompleted();
							        });
							        
							        //レビューするを押下→DevApp確認ダイアログへ
							        dialog.YesButtonOnClickAsObservable()
							        .SelectMany(_ => Dialog.OpenAsObservable(Dialog.Style.AppReviewConfirm))
							        .SelectMany(conform =>
							        {
							            // WhenAll combines both confirm buttons; the caller
							            // completes when No is pressed on the confirmation, or
							            // once the Yes path has saved the result and opened the
							            // store.
							            return Observable.WhenAll(
							                conform.YesButtonOnClickAsObservable().Do(_ => 
											{
												// DevAppストアへ
							                	Application.OpenURL(AppData.URL_APP_DOWNLOAD);
												
												// Answer 1 marks a review; completion waits for the
												// save, so the done dialog appears after the server
												// call.
												ApiManager.AuthAsObservable
												.SelectMany(api => api.Enquete.SaveUserEnqueteAsObservable(enqueteId, 1))
												.DoOnCompleted(() => {
													Dialog.OpenAsObservable(Dialog.Style.AppReviewComplete)
													.Subscribe();
													observer.OnCompleted();
												})
                                                .Subscribe();
							                }),
							                conform.NoButtonOnClickAsObservable().Do(_ =>
							                {	        
                                                observer.OnCompleted();
							                })
							            );
							        }).Subscribe();
							    });
						    });
                        }                    
                    }
                }
			}
            // When any condition fails, the caller gets an observable that completes at once.
            return Observable.Empty<Unit>();
		}

		#endregion

		#region ContuctUs

		public static void SendMail(string subjects = "")
		{
			var NEW_LINE_STRING = "\n";
			var CAUTION_STATEMENT = "---------以下の内容はそのままで---------" + NEW_LINE_STRING;

			var subject = AppData.APP_NAME_FULL + " : " + subjects;
			var deviceName = SystemInfo.deviceModel;

			// Waits for authentication so that the user id can go in the body.
			ApiManager.AuthAsObservable.Do(api => {
				// Two leading blank lines leave room for the user's message above the marker line.
				var body = NEW_LINE_STRING + NEW_LINE_STRING + CAUTION_STATEMENT + NEW_LINE_STRING;
				body += "Device   : " + deviceName + NEW_LINE_STRING;
				body += "OS       : " + SystemInfo.operatingSystem + NEW_LINE_STRING;
				body += "Ver      : " + AppData.APP_BUNDLE_VERSION + NEW_LINE_STRING;
				body += "Language : " + Application.systemLanguage + NEW_LINE_STRING;
				body += "UserId   : " + api.Token.GetUid() + NEW_LINE_STRING;
				// 英字文字列をエンコード
				body = System.Uri.EscapeDataString (body);

				// Body and subject are both escaped with EscapeDataString because they go into the
				// query of a mailto URI.
				subject = System.Uri.EscapeDataString (subject);

				// メーラー起動
				Application.OpenURL("mailto:" + AppData.MAIL_SUPPORT + "?subject=" + subject + "&body=" + body);
			}).Subscribe();
		}

		/// <summary>
		/// The placeholders {0} and {1} receive the user id and the escaped device-info body.
		/// </summary>
		const string BaseUrlAfterAddingNecessaryItems = "https://docs.google.com/forms/d/e/YOUR_FORM_ID/viewform?entry.1320146093={0}&entry.1441177066={1}";
		public static void OpenContuctUsForm()
		{
			var NEW_LINE_STRING = "\n";
			var CAUTION_STATEMENT = "---------以下の内容はそのままで---------" + NEW_LINE_STRING;
			var deviceName = SystemInfo.deviceModel;

			// This is the same device block as in SendMail but without the user id, which goes
			// into its own form field once authentication yields it.
			var body = NEW_LINE_STRING + NEW_LINE_STRING + CAUTION_STATEMENT + NEW_LINE_STRING;
			body += "Device   : " + deviceName + NEW_LINE_STRING;
			body += "OS       : " + SystemInfo.operatingSystem + NEW_LINE_STRING;
			body += "Ver      : " + AppData.APP_BUNDLE_VERSION + NEW_LINE_STRING;
			body += "Language : " + Application.systemLanguage + NEW_LINE_STRING;
			// 英字文字列をエンコード
			body = System.Uri.EscapeDataString (body);

			ApiManager.AuthAsObservable.Do(api => {
				Application.OpenURL(string.Format(BaseUrlAfterAddingNecessaryItems, api.Token.GetUid(), body));
			}).Subscribe();
		}
		#endregion

		#region Information

		public static void ShowInformation(System.Action onClose = null)
		{
			ContentChildren<WebViewPanel>.Create((webView) => {
                // onClose is passed through to ShowWeb unchanged.
                webView.ShowWeb(AppData.URL_APP_INFO,true, false, true, onClose);
            });
		}

		#endregion

	}
}
