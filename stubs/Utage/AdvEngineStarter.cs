// Stand-in for Utage's engine starter: where the scenario files would be loaded from. No scenario
// files exist, so loading finishes at once.
using System;
using System.Collections;
using UnityEngine;

namespace Utage
{
    public class AdvEngineStarter : MonoBehaviour
    {
        /// <summary>The server the scenario files would come from.</summary>
        public string ServerUrl { get; set; }

        /// <summary>Completes without loading anything; onFailed is never called, since nothing can fail.</summary>
        public IEnumerator LoadEngineAsync(Action onFailed)
        {
            Debug.Log($"Utage: no scenario files to load from {ServerUrl}");
            yield break;
        }
    }
}
