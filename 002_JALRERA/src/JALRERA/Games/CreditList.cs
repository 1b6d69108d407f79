/*
 * Runs the credit shop screen. The store is initialised with every credit product identifier, and
 * on success the credit master list is pushed into a property that rebuilds the purchasable rows.
 * All rows share one selected-product property: a purchase button writes its product there, which
 * starts a store purchase and, for special products, reloads the list so the row filter runs
 * again. If store initialisation fails, a dialog is shown whose OK dismisses the screen. The
 * history and help buttons open the history list and the info panel.
 */
using System;
using System.Collections.Generic;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class CreditList : BaseListContents<CreditList>
    {
        [SerializeField] Button _btnInfo = null;
        [SerializeField] Button _btnCreditHistory = null;

        [SerializeField] TweenAnimeObject _panelCreditInfo = null;

        [SerializeField] TextMeshProUGUI _txtTitle = null;
        [SerializeField] TextMeshProUGUI _txtHistory = null;

        [Header("CreditInfoPanel")]
        [SerializeField] TextMeshProUGUI _txtCreditInfoTitle = null;
        [SerializeField] TextMeshProUGUI _txtCreditInfoDescription1 = null;
        [SerializeField] TextMeshProUGUI _txtCreditInfoDescription2 = null;

        /// <summary>
        /// Setting this rebuilds every row; null values are ignored.
        /// </summary>
        public readonly ReactiveProperty<List<DiasRow>> DiaListData = new ReactiveProperty<List<DiasRow>>();
        /// <summary>
        /// Passed to every row, which sets it on its purchase click; each new non-null value starts
        /// a purchase.
        /// </summary>
        public readonly ReactiveProperty<DiasRow> SelectedDia = new ReactiveProperty<DiasRow>();

        protected override void Start()
        {
            base.Start();

            AnalyticsManager.ContentScreen("ソウルストーンショップ", "CreditList");

            _txtTitle.SetTextKey("SoulStoneShop");
            _txtHistory.SetTextKey("History");

            _txtCreditInfoTitle.SetTextKey("CreditInfoTitle");
            _txtCreditInfoDescription1.SetTextKey("CreditInfoDescription1");
            _txtCreditInfoDescription2.SetTextKey("CreditInfoDescription2");

            _btnCreditHistory.OnClickAsObservable()
                .Subscribe(_ => {
                    AnalyticsManager.SelectContent("ボタン", "ソウルストーン履歴");

                    SoundManager.PlaySE("OK");

                    TweenBaseObject<CreditHistoryList>
                        .ShowContentsAsObservable()
                        .Subscribe(list => {
                            // When the history list closes, the screen event for this shop is sent
                            // again.
                            list.OnCloseComplete += () => {
                                AnalyticsManager.ContentScreen("ソウルストーンショップ", "CreditList");
                            };
                        });
                });

            _btnInfo.OnClickAsObservable()
                .Subscribe(_ => {
                    AnalyticsManager.SelectContent("ボタン", "ソウルストーンヘルプ");
                    SoundManager.PlaySE("OK");

                    _panelCreditInfo.Show();
                });

            // The flag is set before the click is invoked, so the help panel opens automatically
            // only when this screen starts with the flag still unset.
            if (AppConfig.IsInfoShownInAppPurchase == false)
            {
                AppConfig.IsInfoShownInAppPurchase = true;
                _btnInfo.onClick.Invoke();
            }

            // The null check uses Unity's comparison, so a destroyed history button is skipped.
            // The history button is hidden whenever the close button is enabled.
            CloseButtonEnable
                .Where(_ => _btnCreditHistory != null)
                .Subscribe(isEnable => _btnCreditHistory.gameObject.SetActive(!isEnable))
                .AddTo(this);

            DiaListData
                .Where(a => !object.ReferenceEquals(a, null))
                .Subscribe(diaList => {
                    _rectContentsParent.RemoveChildrens();

                    // Special rows appear only when CheckBuySp allows them; ordinary rows always
                    // appear.
                    diaList
                        .ToObservable()
                        .Where(row => !row.Special || row.CheckBuySp())
                        .SelectMany(row => CreditListRow.CreateAsObservable(row, SelectedDia))
                        .Subscribe(row => this.SetScrollContents(row));
                });

            SelectedDia
                .Where(a => !(a is null))
                .Subscribe(diasRow => {
                    AnalyticsManager.SelectContent("課金", diasRow.Identifier);

                    IAPManager
                        .BuyProductIDAsObservable(diasRow.Identifier)
                        .Subscribe(product => {
                            Dialog.Open(DialogStyle.OK, TMP_Extentions.ReturnTextKeyFormat("AddSoulStoneText", diasRow.Count.ToString()));

                            // 購入上限が1個限定アイテムはボタンを押せない様にしている
                            if (diasRow.Special)
                            {
                                // Reloading reruns the Special and CheckBuySp filter above, so the
                                // row list reflects the completed purchase.
                                DiaListData.SetValueAndForceNotify(Dias.Master());
                            }
                        })
                        .AddTo(this);
                });

            // The subscribers above must exist before this runs, because a success result pushes
            // the list straight into DiaListData. States other than Successful and Failure are
            // ignored.
            IAPManager
                .InitializeAsObservable(Dias.Identifiers())
                .Subscribe(state => {
                    switch (state)
                    {
                        case IAPManager.InitializeState.Successful:
                            DiaListData.SetValueAndForceNotify(Dias.Master());
                            break;
                        case IAPManager.InitializeState.Failure:
                            Dialog
                                .OpenAsObservable(DialogStyle.OK, TMP_Extentions.ReturnTextKey("FailedStoreMessage"))
                                .Subscribe(dialog => {
                                    dialog
                                        .YesButtonOnClickAsObservable()
                                        .Subscribe(_ => Dismiss());
                                });

                            break;
                    }
                })
                .AddTo(this);
        }
    }
}
