/*
 * Shows banner, interstitial and rewarded-video ads from Google Mobile Ads or AppLovin. When
 * callers pass AdNetwork.Lottery, the network is picked through LotteryAdNetwork. Each show method
 * retries in a loop: a network with nothing loaded gets a reload request, joins a local escape
 * list and is left out of the next draw. Interstitial completion is carried by the shared static
 * _onCloseIntersAd subject, and rewarded results by the static MovieAdReward delegate. Both are
 * fired later, from AppLovin events in onAppLovinEventReceived or from Google close and reward
 * callbacks. Start must run before any show call so the AppLovin SDK is keyed, initialised and
 * preloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;

using JALRERA.Manager.Ads;
using JALRERA.Utility;

namespace JALRERA.Manager
{
    public class AdManager : SingletonMonoBehaviour<AdManager>
    {
        /// <summary>
        /// Receives true when the rewarded ad paid out, and false on rejection, on timeout or when
        /// the resolved network has no case.
        /// </summary>
        public delegate void MovieAdDelegate(bool onReward);
        /// <summary>
        /// Holds the callback of the latest ShowMovieAd call, and each call overwrites it.
        /// MovieRewardIsSucceed clears it after one use so a later AppLovin event does not deliver
        /// to it again.
        /// </summary>
        public static MovieAdDelegate MovieAdReward;

        /// <summary>
        /// One subject serves all interstitials. Each show attempt disposes and drops the previous
        /// one, so this field ties only the newest onComplete to the next close event.
        /// </summary>
        private static Subject<Unit> _onCloseIntersAd;

        public static class Settings
        {
            public const string AppLovinSdkKey = "YOUR_APPLOVIN_SDK_KEY";
        }


        public static bool CanShowInterstialAd
        {
            // True only when the character scenario level is over 10 and the save data's
            // FirstBuyFlg is not set.
            get { return Database.Instance.SaveData.IsOverCharaScenarioLevel(10) && !Database.Instance.SaveData.BaseData.FirstBuyFlg; }            
        }

        public static bool CanShowInterstialMovieAd {
            // Uses the same level gate as CanShowInterstialAd, but asks the save data's
            // CanMovieInterstital instead of checking the purchase flag.
            get { return Database.Instance.SaveData.IsOverCharaScenarioLevel(10) && Database.Instance.SaveData.CanMovieInterstital(); }
        }



        void Start()
        {
            // Google is initialised first. For AppLovin, the key must be set before InitializeSdk,
            // and the rewarded and interstitial preloads let the first show call find a loaded ad.
            GoogleAds.Initialize();

            // Verbose AppLovin logging is turned on only for Android debug builds.
            if (Platform.IsAndroid && AppSettings.IsDebugBuild)
                AppLovin.SetVerboseLoggingOn(Settings.AppLovinSdkKey);

            AppLovin.SetSdkKey(Settings.AppLovinSdkKey);
            AppLovin.InitializeSdk();
            AppLovin.LoadRewardedInterstitial();
            AppLovin.PreloadInterstitial();
            // Passes this GameObject's name so the AppLovin plugin can deliver its event strings
            // to this object, where onAppLovinEventReceived handles them.
            AppLovin.SetUnityAdListener(name);            
        }

        /// <summary>
        /// With no escape list the draw always returns AppLovin. With a list, AppLovin is still
        /// returned unless it is escaped; if it is, a random member of the remaining enum values is
        /// taken. Example: escaping only AppLovin leaves every other AdNetwork value, Lottery
        /// included, so the result may be Lottery, which the interstitial switches have no case
        /// for.
        /// </summary>
        static AdNetwork LotteryAdNetwork(AdStyle adStyle, List<AdNetwork> escapeAdNetworks = null)
        {            
            var adNetworks = Enum.GetValues(typeof(AdNetwork)).Cast<AdNetwork>().ToList();
            if (escapeAdNetworks != null)
            {
                // Removing a value that is not in the list does nothing, so duplicates in the
                // escape list cause no error.
                escapeAdNetworks.ForEach(adnetwork => adNetworks.Remove(adnetwork));

                return escapeAdNetworks.Contains(AdNetwork.AppLovin) ? adNetworks.RandomGet() : AdNetwork.AppLovin;
            }
            else
            {
                return AdNetwork.AppLovin;
            }
        }

        public static void ShowBannerAD(AdNetwork network = AdNetwork.Lottery, BannerPosition position = BannerPosition.Bottom, bool shown = true)
        {
            // Lottery here passes no escape list, so a banner request with Lottery always resolves
            // to AppLovin.
            AdNetwork adNetwork = network == AdNetwork.Lottery ? LotteryAdNetwork(AdStyle.Banner) : network;

            // Showing on one network also hides the other network's banner, so this call does not
            // leave both up. Hiding (shown false) affects only the resolved network.
            switch (adNetwork)
            {
                case AdNetwork.Google:
                    if (shown)
                    {
                        AnalyticsManager.AdWatched();
                        GoogleAds.Instance.Banner.ShowRequest();
                        AppLovin.HideAd();
                    }                        
                    else
                        GoogleAds.Instance.Banner.Hide();
                    break;
                case AdNetwork.AppLovin:
                    if (shown)
                    {
                        AnalyticsManager.AdWatched();
                        GoogleAds.Instance.Banner.Hide();
                        AppLovin.ShowAd(-10000f, -50000f);
                    }                       
                    else
                       AppLovin.HideAd();
                    break;
            }

            Debug.LogFormat("ShowBannerAD: Network {0}", adNetwork);
        }
        /// <summary>
        /// Starts at 4 and is incremented on every ShowInterstitialAd call, but an ad is attempted
        /// only when the value is a multiple of 5. Trace: call 1 sees 4 and skips, call 2 sees 5
        /// and shows, calls 3 to 6 see 6 to 9 and skip, and call 7 sees 10 and shows.
        /// </summary>
        private static int _interstitialAdCallCounter = 4;
        /// <summary>
        /// On skipped calls nothing is shown and onComplete is not invoked. On attempted calls, a
        /// network without a loaded ad is asked to reload and escaped, then the draw repeats.
        /// onComplete then fires only when the close subject completes.
        /// </summary>
        public static void ShowInterstitialAd(AdNetwork network = AdNetwork.Lottery, string locationStr = "Default", Action onComplete = null)
        {
            List<AdNetwork> escapeAdNetworks = new List<AdNetwork>();

            AdNetwork adNetwork = network;
            while (escapeAdNetworks.Count <= 2)
            {
                if (_onCloseIntersAd != null)
                {
                    _onCloseIntersAd.Dispose();
                    _onCloseIntersAd = null;
                }

                if(_interstitialAdCallCounter % 5 == 0)
                {
                    // After an escape, adNetwork is Lottery, so a caller's explicit network is
                    // replaced by a draw once it fails to load.
                    adNetwork = adNetwork == AdNetwork.Lottery ? LotteryAdNetwork(AdStyle.Interstitial, escapeAdNetworks) : network;
                    switch (adNetwork)
                    {
                        case AdNetwork.Google:
                            if (GoogleAds.Instance.Interstitial.IsLoaded)
                            {
                                AnalyticsManager.AdWatched();
                                GoogleAds.Instance.Interstitial.Show();

                                if (onComplete != null)
                                {
                                    _onCloseIntersAd = new Subject<Unit>();
                                    _onCloseIntersAd.DoOnCompleted(onComplete).Subscribe();
                                }

                                // Assigned even when no onComplete was given, in which case the
                                // Google wrapper receives null.
                                GoogleAds.Instance.Interstitial.OnCloseSubject = _onCloseIntersAd;
                            }
                            else
                            {
                                GoogleAds.Instance.Interstitial.Request();
                                escapeAdNetworks.Add(AdNetwork.Google);
                                adNetwork = AdNetwork.Lottery;
                                continue;
                            }
                            break;
                        case AdNetwork.AppLovin:
                            if (AppLovin.HasPreloadedInterstitial())
                            {
                                AnalyticsManager.AdWatched();
                                // For AppLovin, the subject is completed later by the HIDDENINTER
                                // event in onAppLovinEventReceived.
                                AppLovin.ShowInterstitial(locationStr);

                                if (onComplete != null)
                                {
                                    _onCloseIntersAd = new Subject<Unit>();
                                    _onCloseIntersAd.DoOnCompleted(onComplete).Subscribe();
                                }
                            }
                            else
                            {
                                AppLovin.PreloadInterstitial();
                                escapeAdNetworks.Add(AdNetwork.AppLovin);
                                adNetwork = AdNetwork.Lottery;
                                continue;
                            }
                            break;
                    }
                }
                // Reached after a successful show, or when the resolved value has no case; either
                // way it ends the retry loop.
                break;
            }



            if(_interstitialAdCallCounter % 5 == 0)
                Debug.LogFormat("ShowInterstitialAd: Network {0}", adNetwork);

            _interstitialAdCallCounter++;
        }

        /// <summary>
        /// Uses the same network selection and retry as ShowInterstitialAd but has no call counter,
        /// so every call tries to show. onComplete also runs straight away when nothing was shown.
        /// </summary>
        public static void ShowIntersAd(AdNetwork network = AdNetwork.Lottery, string locationStr = "Default", Action onComplete = null)
        {
            List<AdNetwork> escapeAdNetworks = new List<AdNetwork>();

            AdNetwork adNetwork = network;
            while (escapeAdNetworks.Count <= 2)
            {
                if (_onCloseIntersAd != null)
                {
                    _onCloseIntersAd.Dispose();
                    _onCloseIntersAd = null;
                }

                adNetwork = adNetwork == AdNetwork.Lottery ? LotteryAdNetwork(AdStyle.Interstitial, escapeAdNetworks) : network;

                switch (adNetwork)
                {
                    case AdNetwork.Google:
                        if (GoogleAds.Instance.Interstitial.IsLoaded)
                        {
                            AnalyticsManager.AdWatched();
                            GoogleAds.Instance.Interstitial.Show();

                            if (onComplete != null)
                            {
                                _onCloseIntersAd = new Subject<Unit>();
                                _onCloseIntersAd.DoOnCompleted(onComplete).Subscribe();
                            }

                            GoogleAds.Instance.Interstitial.OnCloseSubject = _onCloseIntersAd;
                        }
                        else
                        {
                            GoogleAds.Instance.Interstitial.Request();
                            escapeAdNetworks.Add(AdNetwork.Google);
                            adNetwork = AdNetwork.Lottery;
                            continue;
                        }                     
                        break;
                    case AdNetwork.AppLovin:
                        if (AppLovin.HasPreloadedInterstitial())
                        {
                            AnalyticsManager.AdWatched();
                            AppLovin.ShowInterstitial(locationStr);

                            if (onComplete != null)
                            {
                                _onCloseIntersAd = new Subject<Unit>();
                                _onCloseIntersAd.DoOnCompleted(onComplete).Subscribe();
                            }
                        }
                        else
                        {
                            AppLovin.PreloadInterstitial();
                            escapeAdNetworks.Add(AdNetwork.AppLovin);
                            adNetwork = AdNetwork.Lottery;
                            continue;
                        }
                        break;
                }

                // With no close subject nothing will ever signal a close, so onComplete runs now
                // instead of waiting; with both networks escaped, the call after the loop runs it.
                if (_onCloseIntersAd == null)
                {
                    Debug.Log("Not Lottery Ad Network");
                    if (onComplete != null && escapeAdNetworks.Count != 2)
                        onComplete();
                }
                break;
            }

            // A count of 2 means both Google and AppLovin failed to load, and this is where
            // onComplete runs in that case.
            if (escapeAdNetworks.Count == 2 && onComplete != null)
                onComplete();
        }

        /// <summary>
        /// AppLovin reports its results as strings. Reward results go through MovieRewardIsSucceed,
        /// and a hidden rewarded ad triggers a reload one second later. Any event containing
        /// HIDDENINTER completes the pending interstitial subject, which runs its onComplete
        /// through DoOnCompleted.
        /// </summary>
        private void onAppLovinEventReceived(string ev)
        {
            Debug.Log("Applovin: " + ev);
            switch (ev)
            {
                case "REWARDAPPROVED":
                    MovieRewardIsSucceed(true);
                    break;
                case "REWARDREJECTED":
                    MovieRewardIsSucceed(false);
                    break;
                case "REWARDTIMEOUT":
                    MovieRewardIsSucceed(false);
                    break;
                case "HIDDENREWARDED":
                    Observable.Timer(TimeSpan.FromSeconds(1.0f)).DoOnCompleted(() => AppLovin.LoadRewardedInterstitial()).Subscribe();
                    break;
                case "LOADEDBANNER":
                    break;
                default:
                    if (ev.Contains("HIDDENINTER"))
                    {
                        // The subject is left in place after completing; the next interstitial
                        // call disposes it.
                        if (_onCloseIntersAd != null)
                        {
                            _onCloseIntersAd.OnNext(Unit.Default);
                            _onCloseIntersAd.OnCompleted();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// In the editor no ad is shown and onReward gets true at once. Otherwise the callback is
        /// stored in MovieAdReward before each attempt. Google reports success through its Show
        /// callback, AppLovin through later events, and a resolved value with no network case
        /// reports false immediately.
        /// </summary>
        public static void ShowMovieAd(AdNetwork network = AdNetwork.Lottery, string locationStr = null, MovieAdDelegate onReward = null)
        {
            AdNetwork adNetwork = network;

            if (Application.isEditor)
            {
                adNetwork = network == AdNetwork.Lottery ? LotteryAdNetwork(AdStyle.RewardMovie) : network;
                Debug.LogFormat("ShomMovieAd: Network {0}", adNetwork);
                if (onReward != null)
                    onReward(true);
                return;
            }

            List<AdNetwork> escapeAdNetworks = new List<AdNetwork>();

            while (escapeAdNetworks.Count <= 2)
            {
                adNetwork = adNetwork == AdNetwork.Lottery ? LotteryAdNetwork(AdStyle.RewardMovie, escapeAdNetworks) : network;
                // Set on every iteration, so any callback still pending from an earlier call is
                // replaced.
                MovieAdReward = onReward;

                switch (adNetwork)
                {
                    case AdNetwork.Google:
                        if (GoogleAds.Instance.RewardVideo.IsLoaded)
                        {
                            AnalyticsManager.AdWatched();
                            // This path invokes MovieAdReward but leaves it set; only the AppLovin
                            // path clears it, through MovieRewardIsSucceed.
                            GoogleAds.Instance.RewardVideo.Show(() =>
                            {
                                if (MovieAdReward != null)
                                    MovieAdReward(true);
                            });
                        }
                        else
                        {
                            GoogleAds.Instance.RewardVideo.Request();
                            escapeAdNetworks.Add(AdNetwork.Google);
                            adNetwork = AdNetwork.Lottery;
                            continue;
                        }
                        break;
                    case AdNetwork.AppLovin:
                        if (AppLovin.IsIncentInterstitialReady())
                        {
                            AnalyticsManager.AdWatched();
                            AppLovin.ShowRewardedInterstitial();
                        }
                        else
                        {
                            AppLovin.LoadRewardedInterstitial();
                            escapeAdNetworks.Add(AdNetwork.AppLovin);
                            adNetwork = AdNetwork.Lottery;
                            continue;
                        }
                        break;
                    // Reached when the draw returns a value with no network case, such as Lottery
                    // after AppLovin was escaped.
                    default:
                        if (MovieAdReward != null)
                            MovieAdReward(false);
                        break;
                }
                break;
            }

            Debug.LogFormat("ShomMovieAd: Network {0}", adNetwork);
        }

        /// <summary>
        /// Forces portrait orientation before delivering the result. It then clears MovieAdReward
        /// so each stored callback runs at most once from this path.
        /// </summary>
        private static void MovieRewardIsSucceed(bool isSucceed)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        
            if (MovieAdReward != null)
                MovieAdReward(isSucceed);
            MovieAdReward = null;            
        }
    }
}
