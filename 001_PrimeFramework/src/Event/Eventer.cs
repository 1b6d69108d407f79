/*
 * Event channel without memory: each value reaches only the subscribers present at that time, and
 * publishers push through Observer().
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    public class Eventer<TArgs> : IEventerReader<TArgs>, IEventerExecuter<TArgs>

    {
        /// <summary>
        /// Protected so that subclasses such as StateEventer can subscribe to it.
        /// </summary>
        protected readonly Subject<TArgs> Subject = new Subject<TArgs>();

        public IObservable<TArgs> OnEventAsObservable => Subject;

        public IObserver<TArgs> Observer()
        {
            return Subject;
        }
    }
}
