/*
 * Lets the player link save data to a LINE account or a passcode, in one of two modes chosen by
 * the current scene. In the "Initialize" scene it restores data; in any other scene it backs data
 * up. Start sets the text keys for the mode, wires the help links, sends the passcode button to
 * BackupSystemPanel and initializes the LINE plugin. A login click opens a network dialog,
 * installs the plugin's success and error callbacks, then calls Login. Those callbacks call the
 * backup or restoration API with the LINE user id and close this panel and the network dialog.
 */
namespace JALRERA.UI
{
	using System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.Assertions;
	using UnityEngine.UI;

	using JALRERA.Utility;
	using JALRERA.Manager;
	using Com.Suriyun.LinePlugin;
	using TMPro;

	public class DeviceChangePanel : TweenBaseObject<DeviceChangePanel>
	{
		private const string DETAIL_LOGIN_PASSCODE = "引き継ぎコードとパスワードを利用して\nセーブデータの引き継ぎを行う場合は\n<color=#009>[引き継ぎ設定]</color>から設定を行ってください";
		private const string DETAIL_LOGIN_LINE = "LINEアカウントを利用して\nセーブデータの引き継ぎを行う場合は\n<color=#090>[LINEログイン]</color>からログインしてください\n※LINEが開きますので同意をお願い致します";

		private const string DETAIL_BACKUP_PASSCODE = "<color=#009>[引き継ぎ設定]</color>を行うことで機種変更時に\nセーブデータを引き継ぐことが可能です\n※引き継ぎコードとパスワードを利用して\n　セーブデータの引き継ぎ設定を行います";
		private const string DETAIL_BACKUP_LINE = "<color=#090>[LINEログイン]</color>を行うことで機種変更時に\nセーブデータを引き継ぐことが可能です\n同じLINEアカウントでログインすることで\nセーブデータを引き継ぐことが可能です\n・LINEが開きますので同意をお願い致します";

		/// <summary>
		/// True only in the "Initialize" scene. It selects restoration there and backup everywhere
		/// else, for the texts, the passcode panel style and the LINE method.
		/// </summary>
		private static bool IsLoginMethod { get { return (UIManager.CurrentSceneName == "Initialize"); } }

		[SerializeField] private TextMeshProUGUI _txtTitle;

		[SerializeField] private TextMeshProUGUI _txtLINEDetail;
		[SerializeField] private Button _btnLINELogin;
		[SerializeField] private TextMeshProUGUI _txtLINEButton;
		[SerializeField] private Button _btnLINEHelp;
		[SerializeField] private TextMeshProUGUI _txtLINEHelp;

		[SerializeField] private TextMeshProUGUI _txtPassCodeDetail;
		[SerializeField] private Button _btnPassCode;
		[SerializeField] private TextMeshProUGUI _txtPassButton;
		[SerializeField] private Button _btnPassCodeHelp;
		[SerializeField] private TextMeshProUGUI _txtPassCodeHelp;

		[Header("LINE")]
		[SerializeField] private UnityLinePlugin _linePlugin;

		protected override void Start()
		{
			base.Start();

			_txtTitle.SetTextKey("InheritSettingTitle");

			_txtLINEButton.SetTextKey("Login");
			_txtLINEHelp.SetTextKey("LineHelpLink");

			_txtPassButton.SetTextKey("InheritSetting");
			_txtPassCodeHelp.SetTextKey("PassCodeHelpLink");

			if (IsLoginMethod)
				_txtPassCodeDetail.SetTextKey("DetailLoginPasscode");
			else
				_txtPassCodeDetail.SetTextKey("DetailBackupPasscode");

			_btnPassCodeHelp.OnClickAsObservable().Subscribe(_ =>
			{
				Application.OpenURL(AppData.URL_APP_PASSCODEHELP);
			});

			_btnPassCode.OnClickAsObservable().Subscribe(_ =>
			{
				SoundManager.PlaySE("OK");
				// This panel is dismissed only after the opened BackupSystemPanel has finished
				// closing.
				BackupSystemPanel.ShowContentsAsObservable(IsLoginMethod ? BackupSystemPanel.Style.Restoration : BackupSystemPanel.Style.BackupPassSetting)
					.Subscribe(panel => panel.OnCloseComplete += () => Dismiss()
				);
			});

			// Initialized here, before any click can call Login.
			_linePlugin.Init();

			if (IsLoginMethod)
				_txtLINEDetail.SetTextKey("DetailLoginLine");
			else
				_txtLINEDetail.SetTextKey("DetailBackupLine");

			// An existing LINE session replaces the "Login" label set above.
			if (AppSettings.LINE.IsLoggingIn)
				_txtLINEButton.SetTextKey("LineIsLogin");

			_btnLINEHelp.OnClickAsObservable().Subscribe(_ =>
			{
				Application.OpenURL(AppData.URL_APP_LINEHELP);
			});

			_btnLINELogin.OnClickAsObservable().Subscribe(_ =>
			{
				SoundManager.PlaySE("OK");

				var linePlugin = _linePlugin;

				// The plugin callbacks are assigned again each time the dialog opens, replacing
				// those from an earlier click. The captured dialog is therefore the one now shown.
				Dialog.OpenAsObservable(Dialog.Style.NetworkConnection)
					.Subscribe(dialog => 
					{
						linePlugin.onLoginSuccess = login => 
						{
							var method = (IsLoginMethod) 
								? AppSettings.LINE.Method.Restoration 
								: AppSettings.LINE.Method.Backup;

							Debug.Log("Login Success userId: " + login.profile.userId);
							switch (method)
							{
								case AppSettings.LINE.Method.Backup:
									// In backup mode the panel and the network dialog close before
									// the API call, so the result is reported only through a new
									// dialog.
									Dismiss();
									dialog.Dismiss();
									ApiManager.AuthAsObservable
										.SelectMany(api => api.Line.LINELoginBackupAsObservable(login.profile.userId))
										.DoOnCompleted(() =>
										{
											// The session flag is set only when the backup call
											// completes without error.
											AppSettings.LINE.IsLoggingIn = true;
											Dialog.OpenAsObservable(DialogStyle.OK, TMP_Extentions.ReturnTextKey("InheritSettingSuccess")).Subscribe();
										})
										.DoOnError(error =>
										{
											Dialog.OpenAsObservable(Dialog.Style.Confirm).Subscribe(errorDialog =>
											{
												errorDialog.TitleText = TMP_Extentions.ReturnTextKey("InheritSettingLineError");
											});
										})
										.Subscribe();
									break;

								case AppSettings.LINE.Method.Restoration:
									// In restoration mode the panels stay open until the API
									// answers. The emitted token is not read; success calls
									// AppSettings.RestorationSetting(true) before showing the
									// success dialog.
									ApiManager.AuthAsObservable
										.SelectMany(api => api.Line.LINELoginRestorationAsObservable(login.profile.userId))
										.DoOnError(error => 
										{
											// The panel and the network dialog are dismissed when
											// this error dialog's observable emits.
											Dialog.OpenAsObservable(DialogStyle.OK, TMP_Extentions.ReturnTextKey("InheritSettingLineError"))
												.Subscribe(panel => {
													Dismiss();
													dialog.Dismiss();
												});
										})
										.Subscribe(token =>
										{
											AppSettings.RestorationSetting(true);

											// Both close only when the success dialog's yes button
											// is pressed.
											Dialog.Open(DialogStyle.OK,
												TMP_Extentions.ReturnTextKey("InheritSuccess"),
												successDialog => successDialog.YesButtonOnClickAsObservable(string.Empty).Subscribe(__ => { Dismiss(); dialog.Dismiss(); }),
												null);
										});
									break;
							}
						};

						// A LINE API error shows the login error dialog, then closes this panel
						// and the network dialog.
						linePlugin.onApiError = error => 
						{
							Debug.Log("Api Error: " + error);
							Dialog.OpenAsObservable(DialogStyle.OK, TMP_Extentions.ReturnTextKey("LineLoginError"))
								.Subscribe(panel => {
									Dismiss();
									dialog.Dismiss();
								});
						};
						linePlugin.Login();
					}
				);
			});
		}
	}
}
