// Stand-in for the LINE login plugin (Com.Suriyun.LinePlugin): no LINE account is reachable, so
// every login ends in onApiError and onLoginSuccess is never called.
using System;
using System.Collections;
using UnityEngine;

namespace Com.Suriyun.LinePlugin
{
    /// <summary>The LINE user a login found.</summary>
    public class LineProfile
    {
        public string userId;
    }

    /// <summary>What a successful login hands back.</summary>
    public class LineLoginResult
    {
        public LineProfile profile;
    }

    public class UnityLinePlugin : MonoBehaviour
    {
        public Action<LineLoginResult> onLoginSuccess;
        public Action<string> onApiError;

        public void Init()
        {
            Debug.Log("[LINE] initialized");
        }

        /// <summary>Answers on the next frame, as the plugin does, with an API error.</summary>
        public void Login()
        {
            StartCoroutine(AnswerLogin());
        }

        private IEnumerator AnswerLogin()
        {
            yield return null;
            if (onApiError != null) onApiError("LINE login is not available");
        }
    }
}
