// Stand-in for the AppLovin Unity plugin (global AppLovin): banner, interstitial and rewarded
// interstitial. A load is ready at once; a shown ad "plays" over the next frames and its events
// reach the listener object as the plugin sends them, by message to onAppLovinEventReceived(string).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppLovin
{
    private const string ListenerMethod = "onAppLovinEventReceived";

    private static string _listenerName;
    private static bool _interstitialReady;
    private static bool _rewardedReady;

    public static void SetVerboseLoggingOn(string verboseLogging)
    {
    }

    public static void SetSdkKey(string sdkKey)
    {
    }

    public static void InitializeSdk()
    {
        Debug.Log("[AppLovin] initialized");
    }

    /// <summary>Names the object whose onAppLovinEventReceived(string) gets the ad events.</summary>
    public static void SetUnityAdListener(string gameObjectName)
    {
        _listenerName = gameObjectName;
    }

    public static void PreloadInterstitial()
    {
        _interstitialReady = true;
    }

    public static bool HasPreloadedInterstitial() => _interstitialReady;

    /// <summary>Plays the preloaded interstitial, which is then used up, and reports it hidden.</summary>
    public static void ShowInterstitial(string placement)
    {
        if (!_interstitialReady) return;
        _interstitialReady = false;
        Debug.Log("[AppLovin] interstitial playing " + placement);
        Playback.Play("HIDDENINTER");
    }

    public static void LoadRewardedInterstitial()
    {
        _rewardedReady = true;
    }

    public static bool IsIncentInterstitialReady() => _rewardedReady;

    /// <summary>Plays the loaded rewarded ad to the end, which is then used up: the reward is approved, then the ad hidden.</summary>
    public static void ShowRewardedInterstitial()
    {
        if (!_rewardedReady) return;
        _rewardedReady = false;
        Debug.Log("[AppLovin] rewarded interstitial playing");
        Playback.Play("REWARDAPPROVED", "HIDDENREWARDED");
    }

    /// <summary>Shows the banner at the given position.</summary>
    public static void ShowAd(float x, float y)
    {
        Debug.Log("[AppLovin] banner shown");
        Playback.Play("LOADEDBANNER");
    }

    public static void HideAd()
    {
        Debug.Log("[AppLovin] banner hidden");
    }

    public static void TrackEvent(string eventType, Dictionary<string, string> parameters)
    {
        Debug.Log("[AppLovin] " + eventType + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}");
    }

    /// <summary>Sends the events to the listener object, one a frame from the next frame on.</summary>
    private sealed class Playback : MonoBehaviour
    {
        private static Playback _instance;

        internal static void Play(params string[] events)
        {
            if (_instance == null)
            {
                var go = new GameObject("AppLovin");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Playback>();
            }
            _instance.StartCoroutine(Run(events));
        }

        private static IEnumerator Run(string[] events)
        {
            foreach (var ev in events)
            {
                yield return null;
                var listener = string.IsNullOrEmpty(_listenerName) ? null : GameObject.Find(_listenerName);
                if (listener != null) listener.SendMessage(ListenerMethod, ev);
            }
        }
    }
}
