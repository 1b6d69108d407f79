// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): SDK set-up, requests and
// the sizes and positions the game asks for.
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("[GoogleMobileAds] initialized " + appId);
        }

        public static void SetiOSAppPauseOnBackground(bool pause)
        {
        }
    }

    /// <summary>What a load asks for.</summary>
    public sealed class AdRequest
    {
        private AdRequest(List<string> testDevices)
        {
            TestDevices = testDevices;
        }

        internal List<string> TestDevices { get; }

        public sealed class Builder
        {
            private readonly List<string> _testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                _testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => new AdRequest(new List<string>(_testDevices));
        }
    }

    /// <summary>A banner size; the smart banner takes the screen's width.</summary>
    public sealed class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize()
        {
        }
    }

    public enum AdPosition
    {
        Bottom
    }
}
