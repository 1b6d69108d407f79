/*
 * Wraps a full-screen interstitial ad. Request replaces any previous SDK ad object with a new one
 * for the current platform, hooks its events and starts loading. Closing the ad triggers a fresh
 * Request, so another ad starts loading. Show displays the ad only when it is loaded and otherwise
 * starts a load, and OnCloseSubject lets a caller be notified once when the ad closes.
 */
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace JALRERA.Manager.Ads
{
    public class InterstitialAd : GoogleAd
    {
        private GoogleMobileAds.Api.InterstitialAd _interstitial;
        /// <summary>
        /// Public field assigned by a caller; on close it receives one value and then completes.
        /// </summary>
        public Subject<Unit> OnCloseSubject;

        public InterstitialAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid)
        {
        }

        public override void Request()
        {
            base.Request();

            if (_interstitial != null)
            {
                _interstitial.Destroy();
            }
            if (JALRERA.Utility.Platform.IsIOS)
            {
                _interstitial = new GoogleMobileAds.Api.InterstitialAd(this.UnitAdIdiOS);
            }
            else if (JALRERA.Utility.Platform.IsAndroid)
            {
                _interstitial = new GoogleMobileAds.Api.InterstitialAd(this.UnitAdIdAndroid);
            }
            else
            {
                return;
            }
            _interstitial.OnAdLoaded += this.HandleOnAdLoaded;
            _interstitial.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            _interstitial.OnAdOpening += this.HandleOnAdOpened;
            // This class declares its own HandleOnAdClosed with the same signature, so this
            // subscription goes to that method, not the base one.
            _interstitial.OnAdClosed += this.HandleOnAdClosed;
            _interstitial.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
            AdRequest request = new AdRequest.Builder().Build();
            this._interstitial.LoadAd(request);
        }

        private void HandleOnAdClosed(object sender, System.EventArgs args)
        {
            Debug.Log("HandleAdClosed event received Interstital");

            // Reloading before notifying means the next interstitial is already loading when
            // observers run.
            Request();

            if (OnCloseSubject != null)
            {
                OnCloseSubject.OnNext(Unit.Default);
                OnCloseSubject.OnCompleted();
            }
        }

        public void Show()
        {
            if (_interstitial.IsLoaded())
            {
                _interstitial.Show();
                // Because the subject is disposed and cleared here, the close handler only signals
                // a subject assigned after Show returns.
                if (OnCloseSubject != null)
                {
                    OnCloseSubject.Dispose();
                    OnCloseSubject = null;
                }
            }
            else
            {
                Request();
            }
        }

        public void Destroy()
        {
            _interstitial.Destroy();
        }

    }
}
