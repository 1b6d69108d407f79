/*
 * Exposes an observer; code that raises the event calls OnNext on it.
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    /// <summary>
    ///     イベントを発火するコードは、これのOnNextを呼ぶ。
    /// </summary>
    public interface IEventerExecuter<TArgs>
    {
        IObserver<TArgs> Observer();
    }
}
