/*
 * Event channel gated by a Conditional. Execute emits only while the conditional's State is true
 * at the moment of the call, and calls made while it is false are dropped, not queued.
 */
using System;
using PrimeFramework.Statement.Conditional;
using UniRx;

namespace PrimeFramework.Event
{
    public class ExceuteConditional : IExecuteConditional, IReadonlyExecuteConditional
    {

        private readonly Subject<Unit>      _subject     = new Subject<Unit>();
        private readonly Conditional _conditional = new Conditional();

        public ExceuteConditional()
        {

        }

        public ExceuteConditional(Action<Conditional> action)
        {
            // Hands the private conditional to the caller for setup before any Execute.
            action.Invoke(_conditional);
        }

        public IObservable<Unit> OnEventAsObservable => _subject;

        public void Execute()
        {
            if (_conditional.State)
                _subject.OnNext(Unit.Default);
        }

        public bool State => _conditional.State;
    }
}
