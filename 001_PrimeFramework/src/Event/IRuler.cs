/*
 * Answers, as a bool stream built from the given event arguments, whether an action may run, so
 * the answer can arrive later.
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    /// <summary>
    ///     処理実行が可能化どうかストリームで処理を実行するクラスで継承すり。
    ///     引数なしは、主に同期的な処理に使う。
    ///     終わる時は、OnCompleted()を呼ぶこと。
    ///     OnCompleted()は、エラー以外だと一回のみしか呼んではいけない。
    /// </summary>
    public interface IRuler
    {
        IObservable<bool> CanExecuteAsObservable(System.EventArgs param);
    }
}
