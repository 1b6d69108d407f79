/*
 * Exposes a Unit stream: a notification without payload for subscribers to observe.
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    public interface IReadonlyExecuteConditional
    {
        IObservable<Unit> OnEventAsObservable { get; }
    }
}
