/*
 * Exposes an event as an observable stream; a subscriber stops listening by disposing the
 * subscription it receives.
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    /// <summary>
    ///     主にリスト形式のイベントを受けるクラスが、このインターフェースに対応する。
    ///     イベント名を渡さなくても登録するアクションと引き換えにストリームを返す。解除は返ってきたストリームの戻り値で解除する。
    /// </summary>
    public interface IEventerReader<TArgs>
    {
        IObservable<TArgs> OnEventAsObservable { get; }
    }
}
