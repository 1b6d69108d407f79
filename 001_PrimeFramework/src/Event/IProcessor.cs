/*
 * Takes an untyped parameter and returns a Unit stream whose completion marks the end of the
 * processing.
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    /// <summary>
    ///     コルーチンをストリームで処理を実行するクラスで継承すり。
    ///     引数なしは、主に同期的な処理に使う。
    ///     終わる時は、OnCompleted()を呼ぶこと。
    ///     OnCompleted()は、エラー以外だと一回のみしか呼んではいけない。
    /// </summary>
    public interface IProcessor
    {
        IObservable<Unit> ProcessAsObservable(object param);
    }
}
