/*
 * Event channel that keeps its latest value: each new subscriber first receives the constructor's
 * default or the last published value, then later ones.
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    public sealed class BehaviorEventer<TArgs> : IEventerReader<TArgs>, IEventerExecuter<TArgs>

    {
        private readonly BehaviorSubject<TArgs> _subject;

        public BehaviorEventer(TArgs defaultValue)
        {
            _subject = new BehaviorSubject<TArgs>(defaultValue);
        }

        public IObservable<TArgs> OnEventAsObservable => _subject;

        public IObserver<TArgs> Observer()
        {
            return _subject;
        }
    }
}
