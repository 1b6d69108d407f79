/*
 * A pop-up dialog that callers open through static factories, fill with a title, detail text,
 * key/value rows, a progress bar, a share panel or an input field, and close with its buttons. A
 * DialogStyle decides which controls are visible and how the buttons are labelled, while the
 * richer Style enum, applied from Start, picks preset text and then a DialogStyle. The Yes, No and
 * extra buttons play a sound, notify any subject that has been created, and call Dismiss. Dismiss
 * runs a shrink tween whose completion, ShowFinished, calls the OnComplete callback and hands the
 * dialog back to UIManager. Open and the OpenAsObservable overloads deliver the dialog right after
 * Show, or, for some Style values, only after Yes is pressed or the dialog closes.
 */
namespace JALRERA.UI
{
    using System;
    using System.Collections.Generic;
    using Manager;
    using AssetBundles;
    using UniRx;
    using UniRx.Triggers;
    using Utility;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    public class Dialog : ContentChildren<Dialog>
    {
        #region Subjects

        /// <summary>
        /// Each subject is made only when its property is first read; Start and Dismiss check the
        /// backing field for null, so a subject nobody asked for is never created or notified.
        /// After its first OnNext each one is completed, so a stream built on it yields at most one
        /// dialog.
        /// </summary>
        private Subject<Dialog> _onCloseSubject;
        private Subject<Dialog> OnCloseSubject => _onCloseSubject ?? (_onCloseSubject = new Subject<Dialog>());

        private Subject<Dialog> _onClickYesSubject;
        private Subject<Dialog> OnClickYesSubject => _onClickYesSubject ?? (_onClickYesSubject = new Subject<Dialog>());
        
        private Subject<Dialog> _onClickNoSubject;
        private Subject<Dialog> OnClickNoSubject => _onClickNoSubject ?? (_onClickNoSubject = new Subject<Dialog>());
          
        private Subject<Dialog> _onClickEventSubject;
        private Subject<Dialog> OnClickEventSubject => _onClickEventSubject ?? (_onClickEventSubject = new Subject<Dialog>());

        #endregion

        #region properties
        /// <summary>
        /// Preset dialog kinds read by Start's switch and by OpenAsObservable(Style). Empties is
        /// set to 8, which is also its implicit position after PlayRewardMovie_Gacha (7), so
        /// ItemEmpty through GachaMedalEmpty take 9 to 13 and the later members follow on from
        /// there.
        /// </summary>
        public enum Style
        {
            None = 0,
            Ok,
            Confirm,
            ItemUse_BoysMediator,
            Elefs_AllLevelMax,
            LINELoginNotice,
            PlayRewardMovie,
            PlayRewardMovie_Gacha,

            Empties = 8,
            ItemEmpty,
            MoneyEmpty,
            MoneyEmpty_Hell,
            CreditEmpty,
            GachaMedalEmpty,

            MustTermsOfService,
            ReviewTermsOfService,
            ForceUpdate,
            DownloadProgress,
            NetworkConnection,
            NetworkConnectionError,
            NetworkConnectionError2,
            DownloadingError,
            RewardMovieError,

            AppReview,
            AppReviewConfirm,
            AppReviewComplete,
        }
        /// <summary>
        /// Starts at None. OpenAsObservable(Style) writes it with SetValueAndForceNotify, so the
        /// value is pushed even when it is equal to the current one. A UniRx ReactiveProperty hands
        /// its current value to each new subscriber, so a style written before Start subscribes is
        /// still applied.
        /// </summary>
        private readonly ReactiveProperty<Style> StyleProperty = new ReactiveProperty<Style>(Style.None);

        [Header("Commons")]
        [SerializeField]
        DialogStyle _dialogStyle;
        [SerializeField]
        RawImage _imgBackground;
        [SerializeField]
        GameObject _dialogFrame;
        [SerializeField]
        TextMeshProUGUI _txtTitle;

        [SerializeField]
        GameObject _detailTextFrame;
        [SerializeField]
        TextMeshProUGUI _txtDetail;

        [Header("Contents")]
        [SerializeField]
        RectTransform _imagesParent;
        [SerializeField]
        RectTransform _keyValuesParent;
        [SerializeField]
        ProgressBar _progressBar;
        [SerializeField]
        ShareItems _shareItems;

        [Header("Type: MessageOnly")]
        [SerializeField]
        Button _btnOnlyFrame;

        [Header("Type: InputField")]
        [SerializeField]
        TMP_InputField _inputField;

        [Header("Type: Buttons")]
        [SerializeField]
        GameObject _buttonsFrame;
        [SerializeField]
        Button _btnYes;
        [SerializeField]
        TextMeshProUGUI _txtYesButton;
        [SerializeField]
        Button _btnNo;
        [SerializeField]
        TextMeshProUGUI _txtNoButton;
        [SerializeField]
        RectTransform _parentOtherButtons;
        [SerializeField]
        Button _btnOther;
        [SerializeField]
        TextMeshProUGUI _txtOtherButton;
        [SerializeField]
        Button _prefabOtherButton;

        /// <summary>
        /// True from Show until Dismiss begins; it keeps Dismiss from running twice and tells
        /// ShowFinished whether the dialog was shown again during the close tween.
        /// </summary>
        bool isFinishShown = false;
        #endregion

        void Start()
        {
            // The Yes subject is notified before Dismiss, so a caller waiting on it receives the
            // dialog before the close subject fires and the shrink tween starts.
            _btnYes.OnClickAsObservable()
                   .Subscribe(_ =>
                    {
                        // サウンド再生
                        SoundManager.PlaySE("OK");

                        if (_onClickYesSubject != null)
                        {
                            _onClickYesSubject.OnNext(this);
                            _onClickYesSubject.OnCompleted();
                        }

                        Dismiss();
                    });

            _btnNo.OnClickAsObservable()
                   .Subscribe(_ =>
                    {
                        // サウンド再生
                        SoundManager.PlaySE("Cancel");

                        if (_onClickNoSubject != null)
                        {
                            _onClickNoSubject.OnNext(this);
                            _onClickNoSubject.OnCompleted();
                        }

                        Dismiss();
                    });
            
             // The extra button notifies the No subject, so that stream cannot tell it apart from
             // No; OtherButtonOnClickAsObservable gives this button's clicks alone.
             _btnOther.OnClickAsObservable()
                   .Subscribe(_ =>
                    {
                        // サウンド再生
                        SoundManager.PlaySE("OK");

                        if (_onClickNoSubject != null)
                        {
                            _onClickNoSubject.OnNext(this);
                            _onClickNoSubject.OnCompleted();
                        }

                        Dismiss();
                    });

            // Maps a preset Style to text and a DialogStyle. DialogStyle must be assigned before
            // any button label is overridden, because its setter resets the labels to Yes and No;
            // Empties, for example, sets YesNo first and then relabels the buttons Confirm and
            // Close. The goto case chains set per-style titles before jumping to a shared tail,
            // and None leaves whatever the caller set.
            StyleProperty.DistinctUntilChanged()
                .Subscribe(style =>
                {
                    switch (style)
                    {
                        case Style.None:
                            break;
                        case Style.Ok:
                        case Style.Confirm:
                            DialogStyle = DialogStyle.OK;

                            break;
                        case Style.Empties:
                            DialogStyle = DialogStyle.YesNo;
                            _txtYesButton.SetTextKey("Confirm");
                            _txtNoButton.SetTextKey("Close");

                            break;
                        case Style.PlayRewardMovie:
                            DialogStyle = DialogStyle.YesNo;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("PlayRewardMovieTitle");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("PlayRewardMovieDetail");

                            break;
                        case Style.PlayRewardMovie_Gacha:
                            DialogStyle = DialogStyle.YesNo;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("RewrdMovieTitle");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("GachaRewardMovieDetail");

                            break;
                        case Style.ItemUse_BoysMediator:
                            DialogStyle = DialogStyle.YesNo;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ChangeNomination");

                            break;
                        // Sets the title, then reuses the Ok tail for a single OK button.
                        case Style.Elefs_AllLevelMax:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("SummonLevelMax");
                            goto case Style.Ok;
                        case Style.LINELoginNotice:
                            DialogStyle = DialogStyle.OK;
                            _txtYesButton.SetTextKey("Close");
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("Info");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("InfoLineDetail");

                            break;
                        // Sets no DetailText, so the detail frame keeps whatever state it had
                        // before this style was applied.
                        case Style.CreditEmpty:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("MissingSoulStone");
                            goto case Style.Empties;
                        case Style.MoneyEmpty:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("MissingSpirito");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("MissingSpiritoDetail");
                            goto case Style.Empties;
                        // Assigning an empty string still goes through the DetailText setter,
                        // which makes the detail frame visible.
                        case Style.MoneyEmpty_Hell:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("MissingSpirito");
                            DetailText = string.Empty;
                            goto case Style.Empties;
                        case Style.ItemEmpty:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("MissingItem");
                            goto case Style.Empties;
                        // This shortage style ends in the Ok tail, giving one OK button instead of
                        // the Confirm and Close pair.
                        case Style.GachaMedalEmpty:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("MissingMedal");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("MissingMedalDetail");
                            goto case Style.Ok;
                        
                        // MessageOnly hides the whole button frame, so no Yes or No press can
                        // dismiss this dialog.
                        case Style.NetworkConnection:
                            DialogStyle = DialogStyle.MessageOnly;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("Connecting");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ConnectDetail");

                            break;
                        // Progress shows the bar that SetDownlodingAssets and SetProgress update;
                        // both do nothing while the bar is inactive.
                        case Style.DownloadProgress:
                            DialogStyle = DialogStyle.Progress;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("DownloadFile");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ConnectDetail");

                            break;
                        case Style.DownloadingError:
                            DialogStyle = DialogStyle.OK;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("DownloadError");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ConnectionRetry");
                            _txtYesButton.SetTextKey("Retry");

                            break;
                        case Style.NetworkConnectionError:
                            DialogStyle = DialogStyle.OK;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ConnectionError");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ConnectionRetry");
                            _txtYesButton.SetTextKey("Retry");
                            break;
                        case Style.NetworkConnectionError2:
                            DialogStyle = DialogStyle.OK;
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ConnectionError");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ConnectionConfirm");
                            _txtYesButton.SetTextKey("Ok");

                            break;
                        case Style.MustTermsOfService:
                            DialogStyle = DialogStyle.OK;
                            _txtYesButton.SetTextKey("Back");
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("Confirm");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKeyFormat("AcceptanceTermsServiceDetail", AppData.APP_NAME_FULL);

                            break;
                        case Style.ForceUpdate:
                            DialogStyle = DialogStyle.OK;
                            TitleText = AppData.APP_NAME_FULL;
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("VersionUpgradeDetail");
                            _txtYesButton.SetTextKey("Update");
                            break;
                        case Style.RewardMovieError:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("PlaybackFailed");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("PlaybackFailedDetail");
                            goto case Style.Ok;
                        // Shows the third button with the terms label. Its clicks also reach
                        // Start's subscription, which notifies the No subject and dismisses.
                        case Style.ReviewTermsOfService:
                            DialogStyle = DialogStyle.YesNo;

                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("AcceptanceTermsService");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("TermsServiceDetail");
                            _txtYesButton.SetTextKey("Agree");
                            _txtNoButton.SetTextKey("Disagree");
                            _txtOtherButton.SetTextKey("TermsService");

                            _parentOtherButtons.gameObject.SetActive(true);
                            _btnOther.onClick.AddListener(() => {
                                SoundManager.PlaySE("OK");
                            });
                            
                            break;
                        case Style.AppReview:
                            DialogStyle = DialogStyle.YesNo;

                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("Questionnaire");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKeyFormat("QuestionnaireDetail", AppData.APP_NAME_FULL);
                            _txtYesButton.SetTextKey("Enjoyable");
                            _txtNoButton.SetTextKey("No");
                            break;
                        case Style.AppReviewConfirm:
                            DialogStyle = DialogStyle.YesNo;

                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ReviewRequest");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ReviewRequestDetail");
                            _txtYesButton.SetTextKey("ReviewWrite");
                            _txtNoButton.SetTextKey("NextTime");

                            // Adding an Image also adds a RectTransform, because UI graphics
                            // require one, so GetComponent<RectTransform> finds it for parenting
                            // under _imagesParent.
                            var reviewInfo  = new GameObject("character");
                            reviewInfo.AddComponent<Image>().LoadingSprite("characters", "review");

                            reviewInfo.GetComponent<RectTransform>().SetParent(_imagesParent);
                            break;
                        case Style.AppReviewComplete:
                            TitleText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("ReviewRequest");
                            DetailText = JALRERA.Utility.TMP_Extentions.ReturnTextKey("SendPresentDetail");

                            DialogStyle = DialogStyle.OK;
                            _txtYesButton.SetTextKey("Close");
                            break;
                    }
                });
        }

        /// <summary>
        /// Wraps OpenAsObservable(DialogStyle, string). When the shown dialog arrives it stores
        /// onComplete for ShowFinished and passes the dialog to the callback, which can add content
        /// or subscribe to buttons. The subscription is discarded, so the caller cannot cancel it.
        /// </summary>
        public static void Open(DialogStyle style = DialogStyle.YesNo, string title = "", System.Action<Dialog> dialog = null, System.Action<object> onComplete = null)
        {
            OpenAsObservable(style, title).Subscribe(openedDialog =>
            {
                openedDialog.OnComplete = onComplete;

                dialog?.Invoke(openedDialog);
            });
        }

        #region as Observable
        static IObservable<Dialog> CreateAsObservable(string prefabName)
        {
            return AssetsManager.LoadingAsObservable<GameObject>("prefabs", prefabName)
                .Select(prefab => Instantiate(prefab).GetComponent<Dialog>());
        }

        /// <summary>
        /// Delegates to the shared ContentChildren factory; the caller applies the style afterwards
        /// through StyleProperty.
        /// </summary>
        static IObservable<Dialog> CreateAsObservable(Style style)
        {
            return ContentChildren<Dialog>.CreateAsObservable();
        }

        /// <summary>
        /// What the stream emits depends on the style. For the first group it emits the dialog as
        /// soon as it is shown. For the item and money group it emits only when Yes is pressed. For
        /// every other style it emits when the dialog is dismissed.
        /// </summary>
        public static IObservable<Dialog> OpenAsObservable(Style style = Style.None)
        {
            IObservable<Dialog> observable = CreateAsObservable(style)
                .Select(dialog =>
                {
                    // The style is pushed and the dialog shown inside Select, so this happens for
                    // each created dialog that arrives, not when this method is called.
                    dialog.StyleProperty.SetValueAndForceNotify(style);
                    dialog.Show();
                    return dialog;
                });

            switch (style)
            {
                case Style.None:
                case Style.Confirm:
                case Style.LINELoginNotice:
                case Style.PlayRewardMovie:
                case Style.PlayRewardMovie_Gacha:
                case Style.ReviewTermsOfService:
                case Style.DownloadProgress:
                case Style.NetworkConnection:
                case Style.AppReview:
                case Style.AppReviewConfirm:
                    break;
                case Style.ItemUse_BoysMediator:
                case Style.ItemEmpty:
                case Style.MoneyEmpty:
                case Style.CreditEmpty:
                    // Reading OnClickYesSubject here creates the subject, which is what lets
                    // Start's Yes handler notify it. The stream emits once on Yes and never emits
                    // if the dialog is closed with No.
                    observable =  observable.SelectMany(dialog => dialog.OnClickYesSubject);
                    break;
                default:
                    // Emits once when Dismiss runs, whichever button or share completion called
                    // it.
                    observable = observable.SelectMany(dialog => dialog.OnCloseSubject);
                    break;
            }

            return observable;
        }

        /// <summary>
        /// Sets the title and DialogStyle directly and leaves StyleProperty at None, so Start's
        /// preset switch changes nothing. It emits as soon as the dialog is shown.
        /// </summary>
        public static IObservable<Dialog> OpenAsObservable(DialogStyle style = DialogStyle.YesNo, string title = "")
        {
            return ContentChildren<Dialog>.CreateAsObservable().
                Select(dialog =>
                {
                    dialog.TitleText = title;
                    dialog.DialogStyle = style;
                    dialog.Show();

                    return dialog;
                });
        }
        #endregion

        public static void OpenUnexpectedError(string errorMessage, System.Action onClick)
        {
            // The error text goes into the title through a format key. onClick runs in addition to
            // Start's Yes handler, which still dismisses the dialog, and the label is set to the
            // literal text OK, not a text key.
            Open(DialogStyle.OK, JALRERA.Utility.TMP_Extentions.ReturnTextKeyFormat("UnexpectedErrorMessage", errorMessage), dialog =>
            {
                dialog.YesButtonOnClickAsObservable("OK")
                    .Subscribe(_ =>
                    {
                        onClick();
                    });
            });
        }

        #region public properties

        /// <summary>
        /// The setter wraps the given callback so the dialog dismisses right after it runs; the
        /// getter returns that wrapper, not the delegate that was assigned.
        /// </summary>
        public System.Action<bool, ShareType> ShareCompletion
        {
            get
            {
                return _shareItems.ShareCompletion;
            }
            set
            {
                _shareItems.ShareCompletion = (isSucceeded, type) => {
                    value(isSucceeded, type);
                    Dismiss();
                };
            }
        }

        /// <summary>
        /// 'いいえ' ボタンの表示設定
        /// Set the acctive for "NO" button
        /// </summary>
        public bool IsNoButtonActive
        {
            // Write-only. The DialogStyle setter hides this button for OK and Share, so set this
            // after choosing a style to override that.
            set { _btnNo.gameObject.SetActive(value); }
        }

        /// <summary>
        /// Called from ShowFinished after the close tween, with the input text for InputField
        /// dialogs and null for every other style.
        /// </summary>
        Action<object> _onComplete;
        public Action<object> OnComplete
        {
            set { _onComplete = value; }
        }

        /// <summary>
        /// Returns an empty string when no input field is assigned, and writes are ignored in that
        /// case.
        /// </summary>
        public string InputFieldText
        {
            get { return (_inputField != null) ? _inputField.text : string.Empty; }
            set
            {
                if (_inputField != null)
                    _inputField.text = value;
            }
        }

        public string TitleText
        {
            get { return _txtTitle.text; }
            set { _txtTitle.text = value; }
        }

        /// <summary>
        /// Any assignment, even an empty string, makes the detail frame visible; nothing in this
        /// class hides it again.
        /// </summary>
        public string DetailText
        {
            get { return _txtDetail.text; }
            set
            {
                _detailTextFrame.SetActive(true);
                _txtDetail.text = value;
            }
        }

        public string OtherButtonText
        {
            get { return _txtOtherButton.text; }
            set { _txtOtherButton.text = value; }
        }

        /// <summary>
        /// Each assignment first shows the button frame and resets the labels to Yes and No, then
        /// applies the style, so any label change made earlier is overwritten.
        /// </summary>
        public DialogStyle DialogStyle
        {
            get { return _dialogStyle; }
            set
            {
                _dialogStyle = value;

                _buttonsFrame.SetActive(true);
                _txtYesButton.SetTextKey("Yes");
                _txtNoButton.SetTextKey("No");

                switch (_dialogStyle)
                {
                    case DialogStyle.YesNo:
                        break;
                    case DialogStyle.OK:
                        _txtYesButton.SetTextKey("Ok");
                        _btnNo.gameObject.SetActive(false);

                        break;
                    // Shows the progress bar, then falls into MessageOnly, which hides the button
                    // frame that was shown above.
                    case DialogStyle.Progress:
                        _progressBar.gameObject.SetActive(true);
                        goto case DialogStyle.MessageOnly;
                    // Shows the share panel filled with the app's share message and icon URL; the
                    // single Yes button becomes Close.
                    case DialogStyle.Share:
                        _btnNo.gameObject.SetActive(false);
                        _shareItems.gameObject.SetActive(true);
                        _shareItems.ShareText = AppData.SHARE_MESSAGE;
                        _shareItems.ShareTextureURL = AppData.URL_IMG_ICON;

                        _txtYesButton.SetTextKey("Close");
                        break;
                    // Shows the extra button row. The listener added here only plays a sound, and
                    // Start's subscription does the notifying and dismissing.
                    case DialogStyle.Events:
                        _parentOtherButtons.gameObject.SetActive(true);
                        _btnOther.onClick.AddListener(() => {
                            SoundManager.PlaySE("OK");
                        });
                        break;
                    case DialogStyle.InputField:
                        _inputField.gameObject.SetActive(true);

                        _txtYesButton.SetTextKey("Ok");
                        _txtNoButton.SetTextKey("Cancel");

                        // Because ShowFinished runs only after the close tween, the text cleared
                        // here is what OnComplete receives when the user cancels.
                        _btnNo.onClick.AddListener(() =>
                        {
                            _inputField.text = string.Empty;
                        });

                        // Polls every frame. DistinctUntilChanged passes only changes, so
                        // interactable is set only when the field goes from empty to filled or
                        // back; typing the first character enables Yes and deleting it disables
                        // Yes again. AddTo disposes the poll when the game object is destroyed.
                        gameObject.UpdateAsObservable()
                            .Select(_ => !string.IsNullOrEmpty(_inputField.text))
                            .DistinctUntilChanged()
                            .Subscribe(hasText =>
                            {
                                _btnYes.interactable = hasText;
                            })
                            .AddTo(gameObject);
                        break;
                    case DialogStyle.MessageOnly:
                        _buttonsFrame.SetActive(false);
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Does nothing unless the progress bar is active and enabled, which this class turns on
        /// only for DialogStyle.Progress. It builds the detail from the NumberFiles format with the
        /// downloaded and total counts, for example 3 and 10, and sets the bar to assets.Progress.
        /// The ErrorMessage format is appended only when Errors is above zero.
        /// </summary>
        public void SetDownlodingAssets(DownloadingAssets assets)
        {
            if (_progressBar.isActiveAndEnabled)
            {
                _progressBar.TextDetail = JALRERA.Utility.TMP_Extentions.ReturnTextKeyFormatSecond("NumberFiles", assets.Downloaded.ToString(), assets.Total.ToString());
                _progressBar.Progress = assets.Progress;

                if (assets.Errors > 0)
                {
                    _progressBar.TextDetail += JALRERA.Utility.TMP_Extentions.ReturnTextKeyFormat("ErrorMessage", assets.Errors.ToString());
                }
            }
        }

        /// <summary>
        /// Guarded the same way as SetDownlodingAssets, so calls made before the Progress style is
        /// applied are ignored.
        /// </summary>
        public void SetProgress(float progress)
        {
            if (_progressBar.isActiveAndEnabled)
            {
                _progressBar.Progress = progress;
            }
        }

        /// <summary>
        /// The parent is activated only while it has no children, which means on the first call.
        /// Later calls append rows rather than replacing them, and an empty dictionary still
        /// activates an empty parent on the first call.
        /// </summary>
        public void SetKeyValues(Dictionary<string, string> keyValues)
        {
            if (_keyValuesParent.childCount == 0)
                _keyValuesParent.gameObject.SetActive(true);

            foreach (var kvp in keyValues)
            {
                // Each row comes from the ContentChildren factory. The foreach variable is new on
                // each iteration, so every callback sees its own pair even if it runs later.
                ContentChildren<DialogKeyValueText>.Create(kvText =>
                    {
                        kvText.Set(kvp.Key, kvp.Value);
                        kvText.SetParent(_keyValuesParent.transform);                 
                    });
            }
        }

        #endregion

        #region public events

        /// <summary>
        /// A non-empty title replaces the label as literal text, not as a text key, and an empty
        /// title keeps the current label. The returned stream fires alongside Start's handler,
        /// which still plays the sound and dismisses.
        /// </summary>
        public IObservable<Unit> YesButtonOnClickAsObservable(string title = "")
        {
            if (!string.IsNullOrEmpty(title))
                _txtYesButton.text = title;

            return _btnYes.OnClickAsObservable();
        }

        /// <summary>
        /// Same rules as the Yes variant. The label here is overwritten by any later DialogStyle
        /// assignment.
        /// </summary>
        public IObservable<Unit> NoButtonOnClickAsObservable(string title = "")
        {
            if (!string.IsNullOrEmpty(title))
                _txtNoButton.text = title;

            return _btnNo.OnClickAsObservable();
        }

        /// <summary>
        /// Same rules as the Yes variant, for the extra button.
        /// </summary>
        public IObservable<Unit> OtherButtonOnClickAsObservable(string title = "")
        {
            if (!string.IsNullOrEmpty(title))
                _txtOtherButton.text = title;

            return _btnOther.OnClickAsObservable();
        }

        #endregion

        #region events

        /// <summary>
        /// Marks the dialog shown, hands it to UIManager, then grows the frame from zero to full
        /// size over 0.5 s with an overshooting ease. Calling Show during the close tween sets the
        /// flag again, so ShowFinished keeps the dialog.
        /// </summary>
        public void Show()
        {
            isFinishShown = true;
            UIManager.ShowDialog(this);

            _dialogFrame.transform.localScale = Vector3.zero;
            iTween.ScaleTo(_dialogFrame,
                iTween.Hash("scale", Vector3.one,
                            "time", 0.5f,
                            "easetype", iTween.EaseType.easeOutBack));
        }

        /// <summary>
        /// Runs once per Show. The flag turns repeated calls, such as a second click or a share
        /// completion after a button press, into no-ops.
        /// </summary>
        public void Dismiss()
        {
            if (isFinishShown)  
            {
                isFinishShown = false;

                // Disabling the Button components stops further clicks from reaching the handlers
                // during the close tween.
                if (_btnYes != null)
                    _btnYes.enabled = false;

                if (_btnNo != null)
                    _btnNo.enabled = false;

                // Disables a tween still on the frame, such as the show animation, before the
                // shrink starts.
                if (_dialogFrame.GetComponent<iTween>() != null)
                    _dialogFrame.GetComponent<iTween>().enabled = false;

                // Close observers are notified before the shrink, so they run about 0.4 s before
                // OnComplete.
                if (_onCloseSubject != null)
                {
                    _onCloseSubject.OnNext(this);
                    _onCloseSubject.OnCompleted();
                }

                // iTween calls oncomplete by name on this game object, so renaming ShowFinished
                // breaks the callback.
                iTween.ScaleTo(_dialogFrame,
                                iTween.Hash("scale", Vector3.zero,
                                            "time", 0.4f,
                                            "easetype", iTween.EaseType.easeInQuint,
                                            "oncomplete", "ShowFinished",
                                            "oncompletetarget", gameObject));
            }
        }

        /// <summary>
        /// Reached when the close tween ends. OnComplete runs even if the dialog was shown again in
        /// the meantime, but UIManager removes the dialog only while it is still dismissed.
        /// </summary>
        public void ShowFinished()
        {
            if (_onComplete != null)
            {
                if (_dialogStyle == DialogStyle.InputField)
                    _onComplete(InputFieldText);
                else
                    _onComplete(null);
            }

            if (!isFinishShown)
                UIManager.DismissDialog(this);
        }
        #endregion
    }
}
