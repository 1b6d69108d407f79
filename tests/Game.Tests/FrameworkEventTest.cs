/*
 * Checks the event types. Eventer drops values sent before a subscription. BehaviorEventer hands
 * its initial or latest value to each new subscriber. StringStateEventer tracks HasValue and
 * LatestValue. ExceuteConditional fires on Execute only while every observable given to
 * WhenEverythingIsTrue is true.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using PrimeFramework.Event;
using UniRx;

namespace Game.Tests
{
    public class FrameworkEventTest : PlayerFixture
    {
        [Test]
        public void EventersDeliverLiveReplayedRememberedAndConditionalEvents()
        {
            var seen = new List<int>();
            var hot = new Eventer<int>();
            hot.Observer().OnNext(1);
            hot.OnEventAsObservable.Subscribe(seen.Add);
            hot.Observer().OnNext(2);
            var behavior = new BehaviorEventer<int>(7);
            behavior.OnEventAsObservable.Subscribe(seen.Add);
            behavior.Observer().OnNext(8);
            behavior.OnEventAsObservable.Subscribe(seen.Add);
            // Trace: 1 is lost before any subscription; 2 arrives live; 7 is replayed; 8 arrives
            // live; the second subscriber gets the latest value, 8.
            Assert.That(seen, Is.EqualTo(new[] { 2, 7, 8, 8 }), "Eventer does not replay; BehaviorEventer replays its latest value");

            var state = new StringStateEventer();
            Assert.That(state.HasValue, Is.False);
            state.Observer().OnNext("a");
            Assert.That(state.LatestValue, Is.EqualTo("a"));
            Assert.That(state.HasValue);

            var flag = new BoolReactiveProperty();
            var conditional = new ExceuteConditional(c => c.WhenEverythingIsTrue(new List<IObservable<bool>> { flag }));
            var fired = 0;
            conditional.OnEventAsObservable.Subscribe(_ => fired++);
            // Execute runs with the flag false, true and false, and only the middle call fires.
            conditional.Execute();
            flag.Value = true;
            conditional.Execute();
            flag.Value = false;
            conditional.Execute();
            Assert.That(fired, Is.EqualTo(1), "Execute fires only while the condition holds");
        }
    }
}
