/*
 * Shows the state of one dispatch slot: waiting, in progress with a remaining-time gauge, or
 * complete. A once-per-second update refreshes the gauge and flips IsDispatchComplete when the
 * dispatch finishes. Setting SummonDispatch also resets that flag, and the flag's subscriber
 * switches frames. Whether a money frame is assigned selects between two layouts: with it,
 * completion shows the bonus reward and the children ignore raycasts; without it, completion keeps
 * the area frames and shows a full gauge.
 */
using System;
using JALRERA.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Utility;

namespace JALRERA.Games
{
    public class DispatchCondition : ContentChildren<DispatchCondition>
    {
        [Header("Name")]
        [SerializeField] GameObject _frameAreaName = null;
        [SerializeField] TextMeshProUGUI _txtAreaTitle = null;
        [SerializeField] TextMeshProUGUI _txtAreaName = null;

        [Header("Time")]
        [SerializeField] GameObject _frameAreaTime = null;
        [SerializeField] Image _imgAreaGauge = null;
        [SerializeField] TextMeshProUGUI _txtAreaTime = null;

        [Header("Money")]
        [SerializeField] GameObject _frameMoney = null;
        [SerializeField] TextMeshProUGUI _txtMoneyValue = null;

        public ReactiveProperty<SummonDispatchData> SummonDispatch = new ReactiveProperty<SummonDispatchData>();

        public BoolReactiveProperty IsDispatchComplete = new BoolReactiveProperty();

        void Start()
        {
            // Only the layout with a money frame stops its graphics from catching pointer
            // raycasts.
            if (_frameMoney != null)
            {
                GetComponentsInChildren<Graphic>()
                    .ToObservable()
                    .Subscribe(graphic => graphic.raycastTarget = false);
            }

            // ThrottleFirst lets at most one frame per second through, and only while a non-empty
            // dispatch is set.
            this
                .UpdateAsObservable()
                .Where(_ => SummonDispatch.Value != null && !SummonDispatch.Value.IsEmpty())
                .ThrottleFirst(TimeSpan.FromSeconds(1))
                .Subscribe(tick => {
                    if (SummonDispatch.Value.IsFinished())
                    {
                        // This guard sends the completion notice once instead of every second.
                        if (!IsDispatchComplete.Value)
                        {
                            IsDispatchComplete.SetValueAndForceNotify(true);
                        }
                    }
                    else
                    {
                        _frameAreaTime.SetActive(true);

                        var timeLimit = SummonDispatch.Value.TimeLimit();
                        _txtAreaTime.text = timeLimit.Times();

                        // Example: Minute 60 and TimeLimit 15 give a fill of 0.25, so the gauge's
                        // right anchor sits at 0.75.
                        var fillValue = timeLimit / (float)SummonDispatch.Value.AreaRow().Minute;
                        _imgAreaGauge.rectTransform.anchorMax = new Vector2(1f - fillValue, 1f);
                    }
                });

            SummonDispatch
                .Subscribe(dispatch => {
                    if (dispatch != null && !dispatch.IsEmpty())
                    {
                        // The forced notify runs the completion subscriber below even when the
                        // flag keeps its value, so the frames update for the new dispatch.
                        IsDispatchComplete.SetValueAndForceNotify(dispatch.IsFinished());
                    }
                    else
                    {
                        _frameAreaName.SetActive(true);
                        _txtAreaName.SetTextKey("Waiting");

                        _frameAreaTime.SetActive(false);

                        if (_frameMoney != null)
                        {
                            _frameMoney.SetActive(false);
                        }

                        // For a null dispatch the subscriber below is filtered out, and the
                        // waiting state set here stays. For an empty but non-null dispatch it runs
                        // and re-shows the name frame, which keeps the Waiting text because the
                        // name is only replaced for non-empty dispatches.
                        IsDispatchComplete.SetValueAndForceNotify(false);
                    }
                });

            IsDispatchComplete
                .Where(_ => SummonDispatch.Value != null)
                .Subscribe(isCompleted => {
                    // True when no money frame is assigned.
                    var activateGoods = _frameMoney == null;

                    if (activateGoods)
                    {
                        _txtAreaTitle.SetTextKey("DispatchArea");
                    }

                    if (isCompleted)
                    {
                        _frameAreaName.SetActive(activateGoods);
                        _frameAreaTime.SetActive(activateGoods);

                        if (!activateGoods)
                        {
                            _frameMoney.SetActive(true);
                            _txtMoneyValue.text = SummonDispatch.Value.BonusReward().Numbers();
                        }
                        else
                        {
                            _txtAreaTime.SetTextKey("Complete");
                            _imgAreaGauge.rectTransform.anchorMax = Vector2.one;
                        }
                    }
                    else
                    {
                        if (!activateGoods)
                        {
                            _frameMoney.SetActive(false);
                        }

                        _frameAreaName.SetActive(true);

                        if (!SummonDispatch.Value.IsEmpty())
                        {
                            _txtAreaName.text = SummonDispatch.Value.AreaRow().Name;
                        }
                    }
                });
        }
    }
}
