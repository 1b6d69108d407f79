/*
 * Sets up the Google Mobile Ads SDK and holds one shared set of ad wrappers. Initialize configures
 * the SDK and initializes it with the app ID for the current platform, then creates the single
 * instance. That instance's constructor builds the banner, interstitial and rewarded-video
 * wrappers and starts loading the last two. The banner is not loaded until its Request or
 * ShowRequest is called.
 */
using GoogleMobileAds.Api;
namespace JALRERA.Manager.Ads
{
    public class GoogleAds
    {
        #region Constant
        /// <summary>
        /// Per-platform app and ad unit IDs, passed to MobileAds.Initialize and to the wrapper
        /// constructors.
        /// </summary>
        private const string AppId_Android = "YOUR_ADMOB_APP_ID_ANDROID";
        private const string AppId_iOS = "YOUR_ADMOB_APP_ID_IOS";
        private const string BannerId_Android = "YOUR_BANNER_UNIT_ID_ANDROID";
        private const string BannerId_iOS = "YOUR_BANNER_UNIT_ID_IOS";
        private const string InterstitialId_Android = "YOUR_INTERSTITIAL_UNIT_ID_ANDROID";
        private const string InterstitialId_iOS = "YOUR_INTERSTITIAL_UNIT_ID_IOS";
        private const string RewardVideoId_Android = "YOUR_REWARD_VIDEO_UNIT_ID_ANDROID";
        private const string RewardVideoId_iOS = "YOUR_REWARD_VIDEO_UNIT_ID_IOS";
        #endregion

        public BannerAd Banner { get; private set; }
        public InterstitialAd Interstitial { get; private set; }
        public RewardVideoAd RewardVideo { get; private set; }
        public static GoogleAds Instance { get; private set; }
        private GoogleAds()
        {
            Banner = new BannerAd(BannerId_iOS, BannerId_Android);
            Interstitial = new InterstitialAd(InterstitialId_iOS, InterstitialId_Android);
            Interstitial.Request();

            RewardVideo = new RewardVideoAd(RewardVideoId_iOS, RewardVideoId_Android);
            RewardVideo.Request();
        }

        public static void Initialize()
        {
            MobileAds.SetiOSAppPauseOnBackground(true);
            if (JALRERA.Utility.Platform.IsIOS)
            {
                MobileAds.Initialize(AppId_iOS);
            }
            else if (JALRERA.Utility.Platform.IsAndroid)
            {
                MobileAds.Initialize(AppId_Android);
            }
            // Later calls still re-run the SDK setup but keep the first instance, so Instance is
            // null until Initialize has run once.
            if (Instance == null)
            {
                Instance = new GoogleAds();
            }
        }
    }
}
