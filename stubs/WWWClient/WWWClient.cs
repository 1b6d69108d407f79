// Stand-in for WWWClient: downloads a URL with UnityEngine.WWW in a coroutine on the given
// MonoBehaviour and hands the finished WWW to OnDone; a failed or timed-out request is logged.
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class WWWClient
{
    private readonly MonoBehaviour _owner;
    private readonly string _url;

    public WWWClient(MonoBehaviour owner, string url)
    {
        _owner = owner;
        _url = url;
    }

    /// <summary>Seconds of real time to wait for the answer.</summary>
    public float Timeout { get; set; } = 60f;

    /// <summary>Called with the finished request when it succeeded.</summary>
    public Action<WWW> OnDone { get; set; }

    /// <summary>Starts the download.</summary>
    public void Request()
    {
        _owner.StartCoroutine(RequestRoutine());
    }

    private IEnumerator RequestRoutine()
    {
        var watch = Stopwatch.StartNew();
        using (var www = new WWW(_url))
        {
            while (!www.isDone)
            {
                if (watch.Elapsed.TotalSeconds > Timeout)
                {
                    Debug.LogWarning("WWWClient: timed out: " + _url);
                    yield break;
                }
                yield return null;
            }
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("WWWClient: " + www.error + ": " + _url);
                yield break;
            }
            OnDone?.Invoke(www);
        }
    }
}
