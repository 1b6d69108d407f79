// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): the event arguments and
// the native template ad type.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs {
        public CustomNativeTemplateAd nativeAd { get; set; }
    }

    /// <summary>
    /// This has the same name as the test class Reward, but lives in GoogleMobileAds.Api.
    /// </summary>
    public class Reward : EventArgs {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>A native ad built from a template; the game only names the type.</summary>
    public class CustomNativeTemplateAd
    {
    }
}
