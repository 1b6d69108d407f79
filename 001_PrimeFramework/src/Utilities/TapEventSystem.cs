/*
 * Reports a tap when a single-touch pointer goes down and comes up again within IntervalAction
 * seconds of real time. OnPointerDown records the press and a deadline; OnPointerUp emits the down
 * and up data on OnTapAsObservable if the deadline has not yet passed.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrimeFramework.Utilities
{
    public class TapEventSystem
    {
        private float _nextTime;
        /// <summary>
        /// One TapEventData object is reused for every tap, so a subscriber that keeps it will see
        /// later taps overwrite its fields.
        /// </summary>
        private readonly TapEventData _tapEventData = new TapEventData();
        private readonly Subject<TapEventData> _onTapSubject = new Subject<TapEventData>();
        public float IntervalAction = 0.3f;

        public IObservable<TapEventData> OnTapAsObservable => _onTapSubject;

        public bool CanTap { get; private set; }

        public class TapEventData
        {
            public PointerEventData DownData;
            public PointerEventData UpData;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            CanTap = InputController.TouchCount() == 1;
            if (!CanTap) return;

            _tapEventData.DownData = eventData;
            _nextTime = Time.realtimeSinceStartup + IntervalAction;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!CanTap) return;
            if (!(_nextTime > Time.realtimeSinceStartup)) return;

            _tapEventData.UpData = eventData;
            // CanTap is cleared before the tap is emitted, so a second up without a new down is
            // ignored.
            CanTap = false;
            _onTapSubject.OnNext(_tapEventData);
        }
    }
}
