// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): banner, interstitial and
// rewarded video. A load succeeds at once; Show "plays" the ad over the next frames and raises the
// events a watched ad raises.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>A banner: shown once loaded, until hidden or destroyed.</summary>
    public class BannerView
    {
        private readonly string _adUnitId;
        private bool _destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            if (_destroyed) return;
            Debug.Log("[GoogleMobileAds] banner shown " + _adUnitId);
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Hide()
        {
            Debug.Log("[GoogleMobileAds] banner hidden " + _adUnitId);
        }

        public void Destroy()
        {
            _destroyed = true;
        }
    }

    /// <summary>A full-screen ad: one load, one showing.</summary>
    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;
        private bool _destroyed;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            if (_destroyed) return;
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => _loaded && !_destroyed;

        /// <summary>Opens on the next frame and closes on the one after; the ad is then used up.</summary>
        public void Show()
        {
            if (!IsLoaded()) return;
            _loaded = false;
            Debug.Log("[GoogleMobileAds] interstitial playing " + _adUnitId);
            AdPlayback.Play(
                () => { if (!_destroyed) OnAdOpening?.Invoke(this, EventArgs.Empty); },
                () => { if (!_destroyed) OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }

        public void Destroy()
        {
            _destroyed = true;
            _loaded = false;
        }
    }

    /// <summary>The one rewarded video of the app; a video watched to the end earns its reward.</summary>
    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd _instance = new RewardBasedVideoAd();

        private string _adUnitId;
        private bool _loaded;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance => _instance;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _adUnitId = adUnitId;
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => _loaded;

        /// <summary>Opens, starts, rewards and closes, one a frame from the next frame on; the video is then used up.</summary>
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.Log("[GoogleMobileAds] rewarded video playing " + _adUnitId);
            AdPlayback.Play(
                () => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () => OnAdStarted?.Invoke(this, EventArgs.Empty),
                () => OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 }),
                () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
