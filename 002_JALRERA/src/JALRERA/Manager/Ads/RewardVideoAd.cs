/*
 * Wraps the SDK's single shared rewarded-video object. The constructor subscribes to its events
 * once, Request loads it with the unit ID for the current platform, and Show plays it when ready
 * or otherwise starts a load. The callback passed to Show runs when the reward event fires, and
 * closing the video starts the next load.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace JALRERA.Manager.Ads
{
    public class RewardVideoAd : GoogleAd
    {
        private readonly RewardBasedVideoAd _rewardBasedVideoAd;

        /// <summary>
        /// Callback from the latest successful Show. It stays set after the reward fires and is
        /// only replaced by the next successful Show.
        /// </summary>
        private Action _onReward;

        public RewardVideoAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid)
        {
            // RewardBasedVideoAd.Instance is the SDK's shared object, so its events are hooked
            // once here rather than on each Request.
            _rewardBasedVideoAd = RewardBasedVideoAd.Instance;
            _rewardBasedVideoAd.OnAdLoaded += this.HandleOnAdLoaded;
            _rewardBasedVideoAd.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            _rewardBasedVideoAd.OnAdOpening += this.HandleOnAdOpened;
            _rewardBasedVideoAd.OnAdStarted += this.HandleOnAdStared;
            _rewardBasedVideoAd.OnAdRewarded += this.HandleOnAdRewarded;
            _rewardBasedVideoAd.OnAdClosed += this.HandleOnAdClosed;
            _rewardBasedVideoAd.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
        }

        /// <summary>
        /// Asks the SDK directly, so callers do not read the flag that the base load handlers set.
        /// </summary>
        public override bool IsLoaded
        {
            get { return _rewardBasedVideoAd.IsLoaded(); }
        }

        public override void Request()
        {
            base.Request();

            AdRequest request = new AdRequest.Builder()
                .AddTestDevice("YOUR_TEST_DEVICE_ID")
                .Build();
            if (JALRERA.Utility.Platform.IsIOS)
            {
                _rewardBasedVideoAd.LoadAd(request, UnitAdIdiOS);
            }
            else if (JALRERA.Utility.Platform.IsAndroid)
            {
                _rewardBasedVideoAd.LoadAd(request, UnitAdIdAndroid);
            }
        }

        private void HandleOnAdStared(object sender, EventArgs args)
        {
            Debug.Log("HandleAdOpened event received");
        }

        private void HandleOnAdRewarded(object sender, Reward args)
        {
            Debug.Log("HandleRewardBasedVideoRewarded event received for " + args.Amount + " " + args.Type);
            if (_onReward != null)
            {
                _onReward();
            }
        }

        /// <summary>
        /// Hides the base handler of the same name. The constructor subscribes this version, so
        /// each close triggers a reload.
        /// </summary>
        private new void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleAdClosed event received RewardMovie");

            Request();
        }

        public void Show(System.Action onReward)
        {
            if (_rewardBasedVideoAd.IsLoaded())
            {
                _rewardBasedVideoAd.Show();
                _onReward = onReward;
            }
            else
            {
                Request();
            }

        }

    }
}
