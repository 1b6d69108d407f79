/*
 * Produces a coroutine that consumes a stream of loading progress values.
 */
using System;
using System.Collections;
using UniRx;

namespace PrimeFramework.Statement.Load
{
    public interface ILoadCoroutine
    {
        IEnumerator Process(IObservable<float> loadingPercentObservable);
    }
}
