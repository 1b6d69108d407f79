/*
 * Shows the detail view for one area and buys either its first release, paid with money, or a
 * further extension, paid with dia. Which of the two applies depends on whether the area's save
 * data reports it as released. Start localizes the fixed labels and routes both the Yes button and
 * select input to one purchase handler. It also redraws the fields whenever AreaRow notifies while
 * the view is not shown. A successful purchase runs OnPurchaseComplete, opens a confirmation
 * dialog, re-notifies AreaRow so anything sharing that property redraws, and closes this view;
 * short funds open an empty-money or empty-credit dialog instead.
 */
using System;
using System.Collections.Generic;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JALRERA.Games
{
    public class AreaDetail : TweenBaseObject<AreaDetail>
    {
        [SerializeField] private TextMeshProUGUI _txtTitle = null;
        [SerializeField] private TextMeshProUGUI _txtName = null;
        [SerializeField] private TextMeshProUGUI _txtDescription = null;
        [SerializeField] private TextMeshProUGUI _txtTypeTitle = null;
        [SerializeField] private TextMeshProUGUI _txtTypeValue = null;
        [SerializeField] private TextMeshProUGUI _txtTimeTitle = null;
        [SerializeField] private TextMeshProUGUI _txtTimeValue = null;
        [SerializeField] private TextMeshProUGUI _txtBonusTitle = null;
        [SerializeField] private TextMeshProUGUI _txtBonusValue = null;

        [SerializeField] private TextMeshProUGUI _txtReleseTitle = null;
        [SerializeField] private GameObject _frameRelese = null;
        [SerializeField] private GameObject _imgReleseMoney = null;
        [SerializeField] private GameObject _imgReleseDia = null;
        [SerializeField] private TextMeshProUGUI _txtReleseValue = null;
        
        [SerializeField] private GameObject _frameExtention = null;
        [SerializeField] private TextMeshProUGUI _textExtention = null;
        [SerializeField] private List<Sprite> _expantionIcons = null;
        [SerializeField] private List<Image> _prevAreaFrame = null;
        [SerializeField] private List<Image> _nextAreaFrame = null;

        [SerializeField] private GameObject _frameButtons = null;
        [SerializeField] private Button _btnYes = null;
        [SerializeField] private TextMeshProUGUI _txtYes = null;
        [SerializeField] private Button _btnFrameClose = null;

        /// <summary>
        /// Not created here: AreaListRow assigns its own property instance, so re-notifying it from
        /// this class also redraws that row.
        /// </summary>
        public ReactiveProperty<AreaRow> AreaRow;

        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check even when nothing
        /// has subscribed.
        /// </summary>
        public event Action OnPurchaseComplete = (() => { });

        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("AreaList");
            _txtTypeTitle.SetTextKey("AreaTypeTitle");
            _txtTimeTitle.SetTextKey("AreaTimeTitle");
            _txtBonusTitle.SetTextKey("AreaBonusTitle");
            _textExtention.SetTextKey("ExtendedContent");
            _txtYes.SetTextKey("Yes");
            // _btnClose comes from the base class; its child label is set to the localized No
            // text.
            _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = "No".ReturnTextKey();
            AnalyticsManager.ContentScreen("エリア紹介詳細", nameof(AreaDetail));

            selectedObserver
                .Where(_ => _frameButtons.activeSelf && _btnYes.interactable)
                .Subscribe(_ =>
                {
                    // A select input acts the same as pressing Yes, while the Yes/No frame shows and
                    // no purchase is running.
                    _btnYes.onClick.Invoke();
                });

            _btnYes
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SoundManager.PlaySE("OK");

                    // Missing save data counts as unreleased, so in that case Yes buys the first
                    // release.
                    var areaData = Areas.GetSaveData(AreaRow.Value.ID);
                    var isExtension = areaData?.IsReleased() ?? false;
                    if (isExtension)
                    {
                        AnalyticsManager.SelectContent("ボタン", "拡張する");
                        // Dia path: UseDiaCheck against the Extension cost decides between buying
                        // and the credit-empty flow.
                        if (Database.Instance.SaveData.UseDiaCheck(AreaRow.Value.Extension))
                        {
                            // Disables Yes before the request, so repeated presses or select
                            // input, which checks interactable, cannot start a second purchase;
                            // nothing here re-enables it.
                            _btnYes.interactable = false;
                            // Concat opens the confirmation only after the purchase completes; if
                            // the request errors, neither OnPurchaseComplete nor the dialog runs.
                            BuyAreaDataAsObservable(AreaRow.Value.ID)
                                .AsUnitObservable()
                                .DoOnCompleted(() =>
                                {
                                    OnPurchaseComplete();
                                })
                                .Concat(Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                    .Do(dialog =>
                                    {
                                        dialog.TitleText = "AreaExtension".ReturnTextKey();
                                        dialog.DetailText = "AreaExtensionDetail".ReturnTextKey();
                                        // Forces a notification even though the value is
                                        // unchanged, so subscribers redraw with the save data the
                                        // purchase updated.
                                        AreaRow.CurrentForceNotify();
                                        Close();
                                    })
                                    .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            // Not enough dia: after the credit-empty dialog completes, the credit
                            // list opens with its close button enabled, and closing that list logs
                            // this screen again.
                            Dialog.OpenAsObservable(Dialog.Style.CreditEmpty)
                                .AsUnitObservable()
                                .Concat(CreditList.ShowContentsAsObservable()
                                    .Do(list =>
                                    {
                                        list.CloseButtonEnable.SetValueAndForceNotify(true);
                                        list.OnCloseComplete += () =>
                                        {
                                            AnalyticsManager.ContentScreen("エリア紹介詳細", nameof(AreaDetail));
                                        };
                                    })
                                    .AsUnitObservable())
                                .Subscribe();
                        }
                    }
                    else
                    {
                        AnalyticsManager.SelectContent("ボタン", "解放する");

                        // Money path: UseMoneyCheck against the Release cost decides between
                        // buying and the money-empty dialog.
                        if (Database.Instance.SaveData.UseMoneyCheck(AreaRow.Value.Release))
                        {
                            _btnYes.interactable = false;
                            BuyAreaDataAsObservable(AreaRow.Value.ID)
                                .AsUnitObservable()
                                .DoOnCompleted(() =>
                                {
                                    OnPurchaseComplete();
                                })
                                .Concat(Dialog.OpenAsObservable(Dialog.Style.Confirm)
                                    .Do(dialog =>
                                    {
                                        dialog.TitleText = "AreaList".ReturnTextKey();
                                        dialog.DetailText = "AreaReleaseDetail".ReturnTextKeyFormat(AreaRow.Value.Name);
                                        AreaRow.CurrentForceNotify();
                                        Close();
                                    })
                                    .AsUnitObservable()
                                )
                                .Subscribe();
                        }
                        else
                        {
                            // Not enough money only shows the money-empty dialog; Yes stays
                            // enabled and nothing else changes.
                            Dialog.OpenAsObservable(Dialog.Style.MoneyEmpty)
                                .Subscribe();
                        }
                    }
                });

            // Redraws only while the view is not shown, so notifications that arrive while it is
            // on screen leave the fields as they are.
            AreaRow
                .Where(_ => !IsShown)
                .Subscribe(areaRow =>
            {
                var areaData = Areas.GetSaveData(AreaRow.Value.ID);
                var isExtension = areaData?.IsReleased() ?? false;
                if (isExtension)
                {
                    _txtTitle.SetTextKey("AreaExtension");
                    _txtDescription.SetTextKey("AreaExtensionQuestion");
                    _txtReleseTitle.SetTextKey("AreaExtensionCost");
                }
                else
                {
                    _txtTitle.SetTextKey("AreaList");
                    _txtDescription.SetTextKey("AreaReleaseQuestion");
                    _txtReleseTitle.SetTextKey("AreaReleaseCost");
                }
                _txtName.text = $"{areaRow.Name}";
                _txtTypeValue.text = areaRow.Type;
                _txtTypeValue.color = areaRow.TypeColor();
                _txtTimeValue.text = areaRow.Minute.Times();
                _txtBonusValue.text = areaRow.Money.Numbers();
                _imgReleseMoney.SetActive(!isExtension);
                _imgReleseDia.SetActive(isExtension);
                // The cost shown matches the purchase path: Extension for a released area, Release
                // otherwise.
                _txtReleseValue.text = (isExtension ? areaRow.Extension : areaRow.Release).Numbers();
                _frameExtention.SetActive(isExtension);

                if (isExtension)
                {
                    // Fully expanded: the cost frame, extension frame and Yes/No frame are hidden,
                    // _btnClose is shown, and clicks on _btnFrameClose are forwarded to it.
                    if (areaData.IsMaxExpansion())
                    {
                        _btnClose.gameObject.SetActive(true);
                        _txtDescription.SetTextKey("AreaExtensionMax");
                        _frameRelese.SetActive(false);
                        _frameExtention.SetActive(false);
                        _frameButtons.SetActive(false);
                        _btnFrameClose
                            .OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                AnalyticsManager.SelectContent("ボタン", "いいえ");
                                _btnClose.onClick.Invoke();
                            });
                    }
                    else
                    {
                        _prevAreaFrame
                            .ToObservable()
                            .Subscribe(img =>
                            {
                                // Each current-state icon gets sprite 0 when IsExtensions is true
                                // for its list index, and sprite 1 otherwise.
                                img.sprite = _expantionIcons[areaData.IsExtensions(_prevAreaFrame.IndexOf(img)) ? 0 : 1];
                            });
                        _nextAreaFrame
                            .ToObservable()
                            .Subscribe(img =>
                            {
                                // Preview icons fill one more slot than ReleaseCount: with
                                // ReleaseCount 2, indices 0 to 2 get sprite 0 and index 3 onward
                                // gets sprite 1.
                                img.sprite = _expantionIcons[(_nextAreaFrame.IndexOf(img) < areaData.ReleaseCount + 1) ? 0 : 1];
                            });
                    }
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Observable.Create defers the work, so nothing is sent until subscription, and each
        /// subscription authenticates and sends its own buy request for areaId.
        /// </summary>
        private static IObservable<Unit> BuyAreaDataAsObservable(int areaId)
        {
            return Observable.Create<Unit>(observer =>
            {
                return ApiManager.AuthAsObservable
                    .SelectMany(api => api.Area.BuyAreaDataAsObservable(areaId))
                    .Subscribe(observer);
            });
        }
    }
}
