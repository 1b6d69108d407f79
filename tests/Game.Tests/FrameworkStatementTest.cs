/*
 * Exercises the framework's command, conditional, state machine and loading pieces on their own,
 * with no game scene. Each test builds its objects by hand and steps them one at a time. It checks
 * the order of side effects through a list of strings or the fixture's Log. The command test
 * relies on the invoker keeping every executed command in one history, so the same macro instance
 * can run and be undone twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using PrimeFramework.Statement.Command;
using PrimeFramework.Statement.Conditional;
using PrimeFramework.Statement.Fsm;
using PrimeFramework.Statement.Load;
using UniRx;

namespace Game.Tests
{
    public class FrameworkStatementTest : PlayerFixture
    {
        [Test]
        public void InvokerRunsMacroCommandsAndUndoesThemInReverse()
        {
            var receiver = new Receiver();
            var order = new List<string>();
            var macro = new MacroCommand();
            // Each step pairs an action with its inverse. The macro undoes its steps last-first,
            // so it divides before it subtracts.
            macro.Add(new SimpleCommand(() => { receiver.Count += 1; order.Add("+1"); }, () => { receiver.Count -= 1; order.Add("-1"); }));
            macro.Add(new SimpleCommand(() => { receiver.Count *= 10; order.Add("*10"); }, () => { receiver.Count /= 10; order.Add("/10"); }));
            // Display has no undo action, so undoing the macro adds nothing to order for it and
            // leaves Count alone.
            macro.Add(new SimpleCommand(receiver.Display));
            var invoker = new Invoker();
            invoker.SetCommand(macro);

            // Trace: the first run takes Count from 0 to 1 to 10 and logs 10. The plain command
            // adds c. The second macro run takes 10 to 11 to 110. That leaves order entries 0 to 4
            // as +1, *10, c, +1, *10.
            invoker.Do();
            invoker.SetCommand(new SimpleCommand(() => order.Add("c"), () => order.Add("undo c")));
            invoker.Do();
            invoker.SetCommand(macro);
            invoker.Do();
            Assert.That(receiver.Count, Is.EqualTo(110));
            Assert.That(Log, Is.EqualTo(new[] { "Action!\t10", "Action!\t110" }));
            // The first Undo reverses the latest run: 110 / 10 = 11, then 11 - 1 = 10. It appends
            // order entries 5 and 6.
            invoker.Undo();
            Assert.That(receiver.Count, Is.EqualTo(10));
            invoker.Undo();
            Assert.That(receiver.Count, Is.EqualTo(10), "the other command's undo comes next");
            // The fourth Undo takes the first macro run back from 10 to 1 to 0. The fifth finds
            // nothing left and changes nothing.
            invoker.Undo();
            invoker.Undo();
            Assert.That(receiver.Count, Is.EqualTo(0), "undo with an empty stack does nothing");
            Assert.That(order.GetRange(5, 5), Is.EqualTo(new[] { "/10", "-1", "undo c", "/10", "-1" }));
        }

        [Test]
        public void ConditionalFollowsOnlyItsLatestSources()
        {
            var a = new BoolReactiveProperty(true);
            var b = new BoolReactiveProperty(false);
            var conditional = new Conditional();
            // a is true, so the everything-true rule makes State true at once.
            conditional.WhenEverythingIsTrue(new List<IObservable<bool>> { a });
            Assert.That(conditional.State);
            // Changing the rule also replaces the sources. With b false, everything-false holds,
            // and a's later change no longer counts.
            conditional.WhenEverythingIsFalse(new List<IObservable<bool>> { b });
            a.Value = false;
            Assert.That(conditional.State, "the replaced sources no longer drive the condition");
            b.Value = true;
            Assert.That(conditional.State, Is.False);
            // A predicate rule takes over from the observables; a lambda returning true sets State
            // to true.
            conditional.WhenBool(() => true);
            Assert.That(conditional.State);
        }

        private enum Light { Red, Green }

        private sealed class LightState : State<LightFsm>
        {
            private readonly string _name;
            private readonly List<string> _log;
            public LightState(LightFsm owner, string name, List<string> log) : base(owner) { _name = name; _log = log; }
            public override void OnStart() { _log.Add("start " + _name); }
            public override void OnUpdate() { _log.Add("update " + _name); }
            public override void OnEnd() { _log.Add("end " + _name); }
        }

        private sealed class LightFsm : Fsm<LightFsm, Light>
        {
            public readonly List<string> Trace = new List<string>();
            public LightFsm()
            {
                // States are added in Light's order, Red then Green. The trace's names show that
                // each enum value selects the state at the same position.
                StateList.Add(new LightState(this, "red", Trace));
                StateList.Add(new LightState(this, "green", Trace));
            }
        }

        [Test]
        public void FsmEndsTheOldStateBeforeStartingTheNewOne()
        {
            var fsm = new LightFsm();
            // With no state chosen yet, Update logs nothing, so the trace begins at the first
            // ChangeState.
            fsm.Update();
            fsm.ChangeState(Light.Red);
            fsm.Update();
            // Changing state runs the old state's OnEnd before the new one's OnStart.
            fsm.ChangeState(Light.Green);
            Assert.That(fsm.IsCurrentState(Light.Green) && !fsm.IsCurrentState(Light.Red));
            Assert.That(fsm.Trace, Is.EqualTo(new[] { "start red", "update red", "end red", "start green" }));
        }

        private sealed class FrameLoad : ILoadCoroutine
        {
            /// <summary>
            /// Each null yield gives up one frame, so this load lasts two frames and cannot end
            /// inside the StartLoading call.
            /// </summary>
            public IEnumerator Process(IObservable<float> loadingPercentObservable)
            {
                yield return null;
                yield return null;
            }
        }

        [Test]
        public void LoadProcessEndsAfterItsCoroutineUnlessStopped()
        {
            var load = new LoadProcess();
            var events = new List<string>();
            load.OnBeginLoadAsObservable.Subscribe(_ => events.Add("begin"));
            load.OnEndAsObservable.Subscribe(_ => events.Add("end"));

            // begin is raised synchronously inside StartLoading. end comes only after the
            // coroutine has finished, which the 0.2 s of frames allows.
            load.StartLoading(new FrameLoad());
            Assert.That(events, Is.EqualTo(new[] { "begin" }));
            Wait(0.2f);
            Assert.That(events, Is.EqualTo(new[] { "begin", "end" }));

            load.StartLoading(new FrameLoad());
            // Stopping before the two frames pass cuts the coroutine short, so only the second
            // begin is recorded.
            load.StopLoading();
            Wait(0.2f);
            Assert.That(events, Is.EqualTo(new[] { "begin", "end", "begin" }), "a stopped load raises no end");
        }
    }
}
