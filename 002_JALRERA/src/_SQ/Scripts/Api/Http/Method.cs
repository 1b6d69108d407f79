/*
 * Builds API URLs from a base address and query parameters, and wraps Unity WWW GET and POST
 * requests as UniRx observables with a 10-second timeout and logging. The Connection variants open
 * a network-connection dialog first and run the request inside it. They dismiss that dialog on a
 * result, on completion or on error, and after an error they show an error dialog whose result
 * restarts the whole call. The NonHud variants and GetMethodAsObservable skip dialogs and use
 * operator retries instead. Every request sends the shared basic-authorization headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;

namespace _SQ.Scripts.Api.Http
{
    public static class Method
    {
        private const float GetTimeOut = 10;
        private const float PostTimeOut = 10;

        /// <summary>
        /// Each value is escaped with Uri.EscapeDataString. An '&amp;' is added after every pair
        /// except the one whose key the dictionary enumerates last, so {a: 1, b: "x y"} gives
        /// "a=1&amp;b=x%20y". Each value must be non-null because ToString is called on it. With no
        /// dictionary the URL still ends with '?'.
        /// </summary>
        public static string GetApiURL(string method, Dictionary<string, object> param = null)
        {
            var parameters = string.Empty;

            if (param == null)
            {
                return string.Format("{0}/{1}?{2}", AppSettings.Api.Url, method, parameters);
            }

            foreach (var pair in param)
            {
                parameters = parameters + string.Format("{0}={1}", pair.Key, Uri.EscapeDataString(pair.Value.ToString()));
                if (!param.Keys.LastOrDefault().Equals(pair.Key)) parameters = parameters + "&";
            }

            return string.Format("{0}/{1}?{2}", AppSettings.Api.Url, method, parameters);
        }

        public static IObservable<string> GetMethodConnectionAsObservable(string apiUrl)
        {
            Debug.Log(apiUrl);
            return Dialog.OpenAsObservable(Dialog.Style.NetworkConnection)
                .SelectMany(dialog =>

                ObservableWWW.Get(apiUrl, BasicAuthorize.Headers)
                    .Timeout(TimeSpan.FromSeconds(GetTimeOut))
                    .Do(json =>
                    {
                        dialog.Dismiss();
                        Debug.Log(json);
                    })
                    .DoOnCompleted(dialog.Dismiss)
                    .Catch((Exception ex) =>
                    {
                        dialog.Dismiss();
                        return Dialog.OpenAsObservable(Dialog.Style.NetworkConnectionError)
                            .SelectMany(d => GetMethodConnectionAsObservable(apiUrl));
                    }));
        }

        public static IObservable<string> PostMethodConnectionAsObservable(string apiUrl, WWWForm form)
        {
            Debug.Log(apiUrl);
            return Dialog.OpenAsObservable(Dialog.Style.NetworkConnection)
                .SelectMany(dialog =>

                ObservableWWW.Post(apiUrl, form, BasicAuthorize.Headers)
                    .Timeout(TimeSpan.FromSeconds(PostTimeOut))
                    .Do(json =>
                    {
                        dialog.Dismiss();
                        Debug.Log(json);
                    })
                    .DoOnCompleted(dialog.Dismiss)
                    .Catch((Exception ex) =>
                    {
                        dialog.Dismiss();
                        return Dialog.OpenAsObservable(Dialog.Style.NetworkConnectionError)
                            .SelectMany(d => PostMethodConnectionAsObservable(apiUrl, form));
                    }));
        }

        public static IObservable<string> PostMethodConnectionNonHudAsObservable(string apiUrl, WWWForm form)
        {
            Debug.Log(apiUrl);

            return ObservableWWW.Post(apiUrl, form, BasicAuthorize.Headers)
                .Timeout(TimeSpan.FromSeconds(PostTimeOut))
                .Do(Debug.Log);
        }

        public static IObservable<string> GetMethodAsObservable(string apiUrl)
        {
            Debug.Log(apiUrl);

            // Because Retry sits before Timeout, the 10-second limit covers all attempts together
            // rather than each one.
            return ObservableWWW.Get(apiUrl, BasicAuthorize.Headers)
                .Do(Debug.Log)
                .Retry(5)
                .Timeout(TimeSpan.FromSeconds(GetTimeOut));
        }

        public static IObservable<string> GetMethodConnectionNonHudAsObservable(string apiUrl)
        {
            Debug.Log(apiUrl);
            return ObservableWWW.Get(apiUrl, BasicAuthorize.Headers)
                .Timeout(TimeSpan.FromSeconds(GetTimeOut))
                .Do(Debug.Log)
                .OnErrorRetry((Exception ex) =>
                        ObservableWWW.Get(apiUrl, BasicAuthorize.Headers)
                    , 3);
        }
    }
}
