/*
 * Exposes loading progress as a float stream and a separate load-begin notification.
 */
using System;
using UniRx;

namespace PrimeFramework.Statement.Load
{
    public interface IReadOnlyLoad
    {
        IObservable<float> OnLoadingAsObservable { get; }

        IObservable<Unit> OnBeginLoadAsObservable { get; }
    }
}
