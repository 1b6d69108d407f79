using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Utility;
using JALRERA.Manager;

namespace JALRERA.UI
{
    /// <summary>
    /// Drives the save-data transfer panel in three styles: setting a backup password, showing the
    /// finished transfer code and password, and entering a code and password to restore.
    /// ShowContentsAsObservable opens the panel under the system UI and sets its style. Start
    /// reconfigures labels and inputs whenever the style changes and routes the Done button to the
    /// action for the current style. After a password is set successfully, the panel closes itself
    /// and opens a new panel in the BackupCompleted style.
    /// </summary>
    public class BackupSystemPanel : TweenBaseObject<BackupSystemPanel>
    {
        public enum Style
        {
            BackupPassSetting,
            BackupCompleted,
            Restoration
        }

        const string TitleGameData = "セーブデータ引き継ぎ";
        const string TitleSetting = "引き継ぎ設定";
        const string DetailBackupCompleted = "セーブデータの引き継ぎ設定が完了しました\n引き継ぎ先の端末にアプリをダウンロード後\nタイトル画面の【データ引き継ぎ】から\n引き継ぎコードとパスワードを入力してください";
        const string DetailRestoration = "引き継ぎコードとパスワードを入力して下さい";
        const string DoneTitleOk = "OK";
        const string DoneTitleSetting = "設定";
        const string DoneTitleDone = "決定";

        [SerializeField] private TextMeshProUGUI _txtTitle;
        [SerializeField] private TextMeshProUGUI _txtDetail;
        [SerializeField] private TMP_InputField _inputCode;
        [SerializeField] private TMP_InputField _inputPassword;
        [SerializeField] private GameObject _warrningText;
        [SerializeField] private GameObject _notesFrame;
        [SerializeField] private Button _btnDone;
        [SerializeField] private TextMeshProUGUI _txtDone;
        [SerializeField] private TextMeshProUGUI _txtNo;
        [SerializeField] private TextMeshProUGUI _txtYourCode;
        [SerializeField] private TextMeshProUGUI _txtPassword;
        [SerializeField] private TextMeshProUGUI _txtWarning;
        [SerializeField] private TextMeshProUGUI _txtNotes;
        [SerializeField] private TextMeshProUGUI _txtNotesFirst;
        [SerializeField] private TextMeshProUGUI _txtNotesSecond;
        [SerializeField] private TextMeshProUGUI _txtNotesThird;
        
        /// <summary>
        /// Its default value is BackupPassSetting, the first enum member, so a plain assignment of
        /// that same style would not notify; SetValueAndForceNotify is used for that reason.
        /// </summary>
        private ReactiveProperty<Style> _styleProperty = new ReactiveProperty<Style>();
                
        /// <summary>                
        /// データ引き継ぎ設定
        /// </summary>
        public static IObservable<BackupSystemPanel> ShowContentsAsObservable(Style style)
        {
            // Uses the inherited overload that takes a parent transform, then sets the style on
            // each panel it emits.
            return BackupSystemPanel.ShowContentsAsObservable(UIManager.SystemUiRectTransform).Do(
                (panel) => {
                    // Also works before Start has subscribed, because a ReactiveProperty sends its
                    // current value to each new subscriber.
                    panel._styleProperty.SetValueAndForceNotify(style);
                }
            );
        }

        protected override void Start()
        {
            base.Start();

            // Sets these labels from text keys once; the keys set per style follow below.
            _txtYourCode.SetTextKey("YourCode");
            _txtPassword.SetTextKey("Password");
            _txtWarning.SetTextKey("PasswordWarning");
            _txtNo.SetTextKey("No");
            _txtNotes.SetTextKey("Notes");
            _txtNotesFirst.SetTextKey("NotesFirst");
            _txtNotesSecond.SetTextKey("NotesSecond");
            _txtNotesThird.SetTextKey("NotesThird");

            _styleProperty.Subscribe((style) =>  
            {
                switch (style)
                {
                    case Style.BackupPassSetting:
                        _txtTitle.SetTextKey("InheritSetting");
                        _txtDetail.gameObject.SetActive(false);
                        // Hides the whole row that contains the code field, because no code exists
                        // until the backup has been created.
                        _inputCode.transform.parent.gameObject.SetActive(false);
                        _txtDone.SetTextKey("Setting");
                        break;
                    case Style.BackupCompleted:
                        _txtTitle.SetTextKey("InheritSetting");
                        _txtDetail.SetTextKey("DetailBackupCompleted");
                        // Makes the fields read-only and greys them out, since they only display
                        // the code and password.
                        _inputCode.readOnly = true;
                        _inputCode.textComponent.color = Color.white;
                        _inputCode.targetGraphic.color = new Color(0.3f, 0.3f, 0.3f);
                        ApiManager.AuthAsObservable.Subscribe(
                            (api) => {
                                // Fills the code field with the authenticated user's UID, which
                                // serves as the transfer code.
                                _inputCode.text = api.Token.GetUid();
                            }
                        );
                        _inputPassword.readOnly = true;
                        _inputPassword.textComponent.color = Color.white;
                        _inputPassword.targetGraphic.color = new Color(0.3f, 0.3f, 0.3f);
                        _warrningText.SetActive(false);
                        _notesFrame.SetActive(true);
                        _txtDone.SetTextKey("Ok");
                        // Hides the inherited close button, so this style can only be closed with
                        // Done.
                        _btnClose.gameObject.SetActive(false);
                        break;
                    case Style.Restoration:
                        _txtTitle.SetTextKey("TitleGameData");
                        _txtDetail.SetTextKey("DetailRestoration");
                        _txtDone.SetTextKey("Decision");
                        break;
                }
            });

            _btnDone.OnClickAsObservable().Subscribe((_) => 
            {
                // Branches on the style current at click time, not on the style when the panel
                // opened.
                switch(_styleProperty.Value){
                case Style.BackupPassSetting:

					ApiManager.AuthAsObservable.SelectMany((api) => 
							{
								// Registers a backup protected by the typed password; on failure a
								// confirm dialog shows the NotSettingPass text.
								return api.BackUp.AddBackUpAsObservable(_inputPassword.text);
							}
						)
						.DoOnCompleted((() => {
							// Reads the password before Dismiss so it can be copied into the new
							// BackupCompleted panel.
							var password = _inputPassword.text;
							Dismiss();
							ShowContentsAsObservable (BackupSystemPanel.Style.BackupCompleted).Subscribe ((panel) => {
								panel._inputPassword.text = password;
							});
						}))
						.DoOnError((error) => {
							Dialog.OpenAsObservable(Dialog.Style.Confirm).Subscribe((dialog) => {
								dialog.TitleText = TMP_Extentions.ReturnTextKey("NotSettingPass");
							});
						})
                        .Subscribe();
				break;
                case Style.BackupCompleted:
                    Dismiss();
                break;
                case Style.Restoration:
					JALRERA.Manager.ApiManager.AuthAsObservable.SelectMany((api) => 
						{
							// Restores using the typed code and password. On error an OK dialog
							// shows InheritSettingError; on success it calls
							// RestorationSetting(false), shows InheritSuccess, and dismisses this
							// panel once the dialog's Yes button is clicked.
							return api.BackUp.RestorationBackUpAsObservable(code:_inputCode.text, password:_inputPassword.text);
						}
					)
					.DoOnError((error) => {
						Dialog.OpenAsObservable(DialogStyle.OK,TMP_Extentions.ReturnTextKey("InheritSettingError")).Subscribe();
					})
					.Subscribe(token => {
						AppSettings.RestorationSetting(false);
						Dialog.Open(DialogStyle.OK,TMP_Extentions.ReturnTextKey("InheritSuccess"), (dialog) => {					
								//ダイアログOKがされら
								dialog.YesButtonOnClickAsObservable().Subscribe((__) => {
								Dismiss();								
							});
						});
					});
                break;
                }
            });    
        }
    }
}
