/*
 * Base class for the platform-specific ad wrappers. It holds the iOS and Android unit IDs and
 * tracks load state through IsLoaded: Request clears it, the loaded and failed handlers set it,
 * and the other handlers only log. Subclasses call base.Request first and then subscribe these
 * protected handlers to their SDK ad object's events.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace JALRERA.Manager.Ads
{
    public abstract class GoogleAd
    {
        protected readonly string UnitAdIdiOS;
        protected readonly string UnitAdIdAndroid;

        protected GoogleAd(string unitAdIdiOS, string unitAdIdAndroid)
        {
            UnitAdIdiOS = unitAdIdiOS;
            UnitAdIdAndroid = unitAdIdAndroid;
        }

        /// <summary>
        /// Virtual so that a subclass can report the SDK's own load state instead; the private
        /// setter means only Request and these handlers change the stored value.
        /// </summary>
        public virtual bool IsLoaded { get; private set; }

        public virtual void Request()
        {
            IsLoaded = false;
        }

        protected void HandleOnAdLeavingApplication(object sender, EventArgs eventArgs)
        {
        }

        protected void HandleOnAdLoaded(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLoaded event received");
            IsLoaded = true;
        }

        protected void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
            IsLoaded = false;
        }

        protected void HandleOnAdOpened(object sender, EventArgs args)
        {
            Debug.Log("HandleAdOpened event received");
        }

        protected void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleAdClosed event received");
        }

        protected void HandleOnAdLeftApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLeftApplication event received");
        }
    }
}
