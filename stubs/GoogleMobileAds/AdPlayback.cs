// Stand-in for the Google Mobile Ads Unity plugin: runs an ad's events on the next frames, as the
// SDK reports them on the main thread while the ad plays.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    internal sealed class AdPlayback : MonoBehaviour
    {
        private static AdPlayback _instance;

        /// <summary>Runs the steps one a frame, starting with the next frame.</summary>
        internal static void Play(params Action[] steps)
        {
            if (_instance == null)
            {
                var go = new GameObject("GoogleMobileAds");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AdPlayback>();
            }
            _instance.StartCoroutine(Run(steps));
        }

        private static IEnumerator Run(Action[] steps)
        {
            foreach (var step in steps)
            {
                yield return null;
                step();
            }
        }
    }
}
