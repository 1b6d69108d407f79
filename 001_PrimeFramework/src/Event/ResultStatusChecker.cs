/*
 * Turns a set of result statuses into an observable. A coroutine polls the pending statuses at a
 * fixed interval, emits each status when it reports Ok and drops it, and completes when none are
 * left. A Failed status ends the sequence with an error, and the whole check fails with a timeout
 * if it runs past timeoutSeconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrimeFramework.Utilities;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Event
{
    public static class ResultStatusChecker
    {
        public class ResultStatusFaildEException : Exception
        {
            public object ErrorObject;

            public ResultStatusFaildEException(IResultStatus status)
            {
                if (status == null) return;
                // Keeps the failing status's owner for the error handler; a null status leaves
                // ErrorObject null.
                ErrorObject = status.Owner;
            }
        }

        private static IEnumerator WaitForResultStatus(IObserver<IResultStatus>      observer,
                                                       IEnumerable<IResultStatus> resultStatuses,
                                                       float                  checkInterval)
        {
            // Works on a copy so removals leave the caller's collection alone; an empty input
            // completes without waiting.
            List<IResultStatus> pendingStatuses = new List<IResultStatus>(resultStatuses);

            while (pendingStatuses.Count != 0)
            {
                // The first check waits one interval, so even a status that is already Ok is
                // emitted after about 0.03 seconds by default.
                yield return new WaitForSeconds(checkInterval);

                // Walks backwards so that removing an entry does not shift the entries still to
                // visit.
                for (int i = pendingStatuses.Count - 1; i >= 0; i--)
                {
                    switch (pendingStatuses[i].GetStatus())
                    {
                        case ResultStatus.Status.Ok:

                            observer.OnNext(pendingStatuses[i]);
                            pendingStatuses.Remove(pendingStatuses[i]);

                            break;
                        case ResultStatus.Status.Failed:
                            observer.OnError(new ResultStatusFaildEException(pendingStatuses[i]));
                            yield break;
                        case ResultStatus.Status.None: break;
                        case ResultStatus.Status.Processing: break;
                        default:                             throw new ArgumentOutOfRangeException();
                    }
                }
            }

            observer.OnCompleted();
        }

        public static IObservable<IResultStatus> Check(IEnumerable<IResultStatus> resultStatuses,
                                                                       float timeoutSeconds = 30f, float checkInterval = 0.03f)
        {
            // The timeout covers the whole run; with the defaults, about a thousand polls fit into
            // 30 seconds before a TimeoutException.
            return Observable.FromCoroutine<IResultStatus>(observer =>
                       WaitForResultStatus(observer, resultStatuses, checkInterval))
                   .Timeout(TimeSpan.FromSeconds(timeoutSeconds));
        }
    }
}
