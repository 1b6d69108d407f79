/*
 * Wraps a bottom-anchored smart banner from the Google Mobile Ads SDK. Each Request destroys any
 * previous view, builds a new one with the unit ID for the current platform, routes its events to
 * the shared GoogleAd handlers and starts loading. Hide only hides the current view.
 */
using GoogleMobileAds.Api;

namespace JALRERA.Manager.Ads
{
    public class BannerAd : GoogleAd
    {
        private BannerView _bannerView;

        public BannerAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid)
        {
        }

        public override void Request()
        {
            base.Request();

            // Destroying the old view first means repeated requests leave only one banner view
            // alive.
            if (_bannerView != null)
            {
                _bannerView.Destroy();
            }
            if (JALRERA.Utility.Platform.IsIOS)
            {
                _bannerView = new BannerView(this.UnitAdIdiOS, AdSize.SmartBanner, AdPosition.Bottom);
            }
            else if (JALRERA.Utility.Platform.IsAndroid)
            {
                _bannerView = new BannerView(this.UnitAdIdAndroid, AdSize.SmartBanner, AdPosition.Bottom);
            }
            else
            {
                // On platforms that are neither iOS nor Android, no view is created and IsLoaded
                // stays false, as base.Request left it.
                return;
            }
            _bannerView.OnAdLoaded += this.HandleOnAdLoaded;
            _bannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            _bannerView.OnAdOpening += this.HandleOnAdOpened;
            _bannerView.OnAdClosed += this.HandleOnAdClosed;
            _bannerView.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
            AdRequest request = new AdRequest.Builder().Build();
            this._bannerView.LoadAd(request);
        }

        /// <summary>
        /// Only runs Request, which rebuilds and reloads the banner; no separate show call is made
        /// here.
        /// </summary>
        public void ShowRequest()
        {
            Request();
        }

        public void Hide()
        {
            if (_bannerView != null)
            {
                _bannerView.Hide();
            }
        }
    }
}
