/*
 * Shows a confirmation panel for sending one summon to one area, filled from the SummonDispatch
 * property. When Yes is pressed, it pushes that same value into SummonDispatched. The caller must
 * assign both properties before Start runs, because Start subscribes to SummonDispatch and the Yes
 * handler writes to SummonDispatched. Labels are set from text keys, and the inherited close
 * button is relabelled as the No choice. The inherited selectedObserver is routed to the Yes
 * button, so both inputs take the same path.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;

using UniRx.Triggers;


namespace JALRERA.Games
{
    public class DispatchDetail : JALRERA.UI.TweenBaseObject<DispatchDetail>
    {
        [Header("Workings Detail")]
        [SerializeField] TextMeshProUGUI _txtTitle;

        [SerializeField] Image _imgIcon;
        [SerializeField] TextMeshProUGUI _txtSummonName;

        /// <summary>
        /// 派遣先タイトル
        /// </summary>
        [SerializeField] TextMeshProUGUI _txtAreaTitle;
        [SerializeField] TextMeshProUGUI _txtAreaName;

        /// <summary>
        /// 時間タイトル
        /// </summary>
        [SerializeField] TextMeshProUGUI _txtAreaTimeTitle;
        [SerializeField] TextMeshProUGUI _txtAreaTime;

        /// <summary>
        /// 報酬タイトル
        /// </summary>
        [SerializeField] TextMeshProUGUI _txtMoneyTitle;
        [SerializeField] TextMeshProUGUI _txtBaseRewardTitle;
        [SerializeField] TextMeshProUGUI _txtBaseReward;

        [SerializeField] TextMeshProUGUI _txtBonusRewardTitle;
        [SerializeField] TextMeshProUGUI _txtBonusReward;
        [SerializeField] TextMeshProUGUI _txtBonusValue;

        [SerializeField] TextMeshProUGUI _txtTotalRewardTitle;
        [SerializeField] TextMeshProUGUI _txtTotalReward;
        

        /// <summary>
        /// Yesボタン
        /// </summary>
        [SerializeField] Button _btnYes;
        [SerializeField] TextMeshProUGUI _txtYes;

        /// <summary>
        /// Holds the area and summon pair shown on the panel; a list row assigns its own property
        /// object here, so the panel redraws whenever that row's pair changes.
        /// </summary>
        public ReactiveProperty<SummonDispatchData> SummonDispatch;
        public ReactiveProperty<SummonDispatchData> SummonDispatched;

        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("UsingSummon");
            _txtAreaTitle.SetTextKey("DispatchArea");
            _txtAreaTimeTitle.SetTextKey("TimeText");
            _txtMoneyTitle.SetTextKey("Rewardpirit");
            _txtBaseRewardTitle.SetTextKey("BasicCompensation");
            _txtBonusRewardTitle.SetTextKey("Bonus");
            _txtTotalRewardTitle.SetTextKey("TotalText");
            _txtYes.SetTextKey("Yes");
            _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = TMP_Extentions.ReturnTextKey("No");

            AnalyticsManager.ContentScreen("派遣先確認画面", "WorkingsDetail");


            // Selection through selectedObserver clicks Yes, so analytics, sound and the published
            // result all come from the one click handler below.
            selectedObserver
                .Subscribe(_ => _btnYes.onClick.Invoke());

            _btnYes.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    AnalyticsManager.SelectContent("ボタン", "派遣する");
                    SoundManager.PlaySE("OK", 0);
                    // Force-notify makes subscribers fire even when the same pair is confirmed
                    // twice in a row.
                    SummonDispatched.SetValueAndForceNotify(SummonDispatch.Value);
                });

            SummonDispatch
                .Subscribe(dispatch =>
                {
                    _imgIcon.LoadingSprite("summons", dispatch.SummonId);
                    _txtSummonName.text = dispatch.SummonRow().Name;
                    _txtAreaName.text = dispatch.AreaRow().Name;
                    _txtAreaTime.text = dispatch.AreaRow().Minute.Times();
                    _txtBaseReward.text = string.Format("{0}", dispatch.AreaRow().Money.Numbers());

                    // A bonus is shown only when the summon's type matches the area; otherwise the
                    // bonus fields are cleared and the total copies the base reward text.
                    if (dispatch.IsTypeMatch())
                    {
                        double bouns = dispatch.SummonData().BonusRate();
                        int value = 0;

                        if (bouns > 0)
                        {
                            // The bonus is the area money times the rate, truncated by the int
                            // cast. With Money 1000 and rate 0.2 it is 200 and the total becomes
                            // 1200. With Money 999 and rate 0.15 it is 149, not 149.85.
                            value = (int)(dispatch.AreaRow().Money * bouns);
                            Debug.Log(value);
                            _txtBonusReward.text = string.Format("+{0}", ((int)(dispatch.AreaRow().Money * bouns)).Numbers());
                            // P0 formats the rate as a whole percentage, so a rate of 0.2 shows as
                            // twenty percent followed by UP.
                            _txtBonusValue.text = string.Format("{0:P0}UP", bouns);
                        }
                        else
                        {
                            _txtBonusReward.text = "-";
                            _txtBonusValue.text = string.Empty;
                        }

                        // With a zero or negative rate, value stays 0, so the total equals the
                        // base money.
                        _txtTotalReward.text = (value + dispatch.AreaRow().Money).Numbers();

                    }
                    else
                    {
                        _txtBonusReward.text = "-";
                        _txtBonusValue.text = string.Empty;

                        _txtTotalReward.text = _txtBaseReward.text;
                    }

                })
                .AddTo(this);


        }
    }
}
