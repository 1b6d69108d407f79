/*
 * Eventer that also remembers the last published value, by subscribing to itself in its
 * constructor.
 */
using System;
using UniRx;

namespace PrimeFramework.Event
{
    public class StateEventer<TArgs> : Eventer<TArgs>
    {
        private TArgs _args;

        public StateEventer()
        {
            OnEventAsObservable.Subscribe(args => _args = args);
        }

        public TArgs LatestValue => _args;

        /// <summary>
        /// For value types such as bool or int this is true even before any event; for string it
        /// stays false until a non-null value arrives.
        /// </summary>
        public Boolean HasValue => LatestValue != null;
    }

    public class BoolStateEventer : StateEventer<Boolean>
    {
    }

    public class IntStateEventer : StateEventer<Int32>
    {
    }

    public class FloatStateEventer : StateEventer<Single>
    {
    }

    public class DoubleStateEventer : StateEventer<Double>
    {
    }

    public class StringStateEventer : StateEventer<String>
    {
    }
}
