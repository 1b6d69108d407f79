/*
 * Shows the paged credit usage history: each change of the 1-based page index clears the rows,
 * requests that page through the authenticated API, and rebuilds rows from the answer. The answer
 * also sets the page label and the previous and next indexes, where 0 means no page. Those indexes
 * drive the buttons' interactable state, and a button click writes its index back into the page
 * index, which starts the next request. The balance line is read from local save data, not from
 * the answer.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using PrimeFramework.Semantic;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class CreditHistoryList : BaseListContents<CreditHistoryList>
    {
        [SerializeField] TextMeshProUGUI _txtTitle = null;
        [SerializeField] TextMeshProUGUI _txtCreditValues = null;

        [SerializeField] TextMeshProUGUI _txtPage = null;

        [SerializeField] Button _btnPrev = null;
        [SerializeField] TextMeshProUGUI _txtPrev = null;
        [SerializeField] Button _btnNext = null;
        [SerializeField] TextMeshProUGUI _txtNext = null;

        [SerializeField] GameObject _emptyFrame = null;

        [Header("ContentsHeader")]
        [SerializeField] TextMeshProUGUI _txtHeaderTitle = null;
        [SerializeField] TextMeshProUGUI _txtHeaderDetail = null;
        [SerializeField] TextMeshProUGUI _txtHeaderToll = null;
        [SerializeField] TextMeshProUGUI _txtHeaderFree = null;

        [Header("EmptyFrame")]
        [SerializeField] TextMeshProUGUI _txtEmpty = null;

        const string CreditHistoryPageNavi = "{0} / {1}";

        const string CreditHistoryProssessionDia = "<color=#FFFFA0>有償:{0}</color> 無償:{1}";

        /// <summary>
        /// Starts at 1, and the subscription below fires with that value at once, so page 1 is
        /// requested as soon as Start runs.
        /// </summary>
        readonly IntReactiveProperty _pagingIndex = new IntReactiveProperty(1);

        /// <summary>
        /// 0 marks no page in that direction; any other value is the page a click will load.
        /// </summary>
        readonly IntReactiveProperty _prevIndexProperty = new IntReactiveProperty(0);
        readonly IntReactiveProperty _nextIndexProperty = new IntReactiveProperty(0);

        protected override void Start()
        {
            base.Start();

            _txtTitle.SetTextKey("UsageHistory");
            _txtPrev.SetTextKey("Prev");
            _txtNext.SetTextKey("Next");

            _txtHeaderTitle.SetTextKey("HeaderTitle");
            _txtHeaderDetail.SetTextKey("HeaderDetail");
            _txtHeaderToll.SetTextKey("Toll");
            _txtHeaderFree.SetTextKey("Free");

            _txtEmpty.SetTextKey("EmptyHistoryText");

            _btnClose.GetComponentInChildren<TextMeshProUGUI>(true).text = TMP_Extentions.ReturnTextKey("BackKana");

            AnalyticsManager.ContentScreen("ソウルストーン履歴", "CreditHistoryList");

            CloseButtonEnable.SetValueAndForceNotify(true);

            // Holds the pending page request; a newer page drops it, so an older answer never
            // lands on the newer page.
            var request = new SerialDisposable().AddTo(this);

            _pagingIndex
                .Subscribe(index => {
                    // Rows are removed before the request goes out, so while it is pending the
                    // list stays empty rather than showing the previous page.
                    _rectContentsParent.RemoveChildrens();

                    request.Disposable = ApiManager
                        .AuthAsObservable
                        .SelectMany(api => api.Dia.GetDiaHistoryAsObservable(index))
                        .Subscribe(diaHistoryData => {
                            // An empty page shows the empty frame and returns early, leaving the
                            // page label, balance and buttons as they were.
                            _emptyFrame.SetActive(diaHistoryData.diaHistories.Count <= 0);

                            if (_emptyFrame.activeSelf)
                            {
                                return;
                            }

                            _txtPage.text = string.Format(CreditHistoryPageNavi, index, diaHistoryData.pageCount);

                            _txtCreditValues.text = $"<color=#FFFFA0>{TMP_Extentions.ReturnTextKey("Toll")}:{Database<Database>.Instance.SaveData.BaseData.DiaToll}</color> ";
                            _txtCreditValues.text += $"{TMP_Extentions.ReturnTextKey("Free")}:{Database<Database>.Instance.SaveData.BaseData.DiaFree}";

                            // With a single page these keep their previous values, which are 0 on
                            // first load, so both buttons stay disabled. Example with 3 pages:
                            // index 1 gives prev 0 and next 2, and index 3 gives prev 2 and next
                            // 0.
                            if (2 <= diaHistoryData.pageCount)
                            {
                                _prevIndexProperty.SetValueAndForceNotify(index - 1);
                                _nextIndexProperty.SetValueAndForceNotify(diaHistoryData.pageCount <= index ? 0 : index + 1);
                            }

                            diaHistoryData.diaHistories.ForEach(historyData => {
                                ContentChildren<CreditHistoryListRow>.Create(row => {
                                    row.DiaHistoryDataProperty.SetValueAndForceNotify(historyData);
                                    row.SetParent(_rectContentsParent);
                                });
                            });
                        });
                });

            _prevIndexProperty
                .Subscribe(index => {
                    _btnPrev.interactable = (index != 0);
                });

            _nextIndexProperty
                .Subscribe(index => {
                    _btnNext.interactable = (index != 0);
                });

            _btnPrev.OnClickAsObservable()
                .Subscribe(_ => {
                    AnalyticsManager.SelectContent("ボタン", "戻る");

                    // The button is only interactable when the stored index is non-zero, so a
                    // click never requests page 0.
                    _pagingIndex.SetValueAndForceNotify(_prevIndexProperty.Value);
                });

            _btnNext.OnClickAsObservable()
                .Subscribe(_ => {
                    AnalyticsManager.SelectContent("ボタン", "進む");

                    _pagingIndex.SetValueAndForceNotify(_nextIndexProperty.Value);
                });
        }
    }
}
