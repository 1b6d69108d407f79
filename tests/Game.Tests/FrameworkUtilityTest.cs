/*
 * Runs the framework's utilities inside the host's frame loop. Covered here are a timer, status
 * checking, automatic deletion, single scene loading, weighted random draws, the one-instance rule
 * for singleton components, and several small helpers. Time-based checks advance game time with
 * Wait or RunUntil instead of sleeping. The probability test swaps the thread's culture and
 * restores it in finally, so later tests see the original culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NUnit.Framework;
using PrimeFramework;
using PrimeFramework.Event;
using PrimeFramework.URP;
using PrimeFramework.Utilities;
using PrimeFramework.Utilities.Attribute;
using PrimeFramework.Utilities.Texture;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    public class FrameworkUtilityTest : PlayerFixture
    {
        [Test]
        public void TimerStatusesDeletionAndSceneLoadsRunInTheHostLoop()
        {
            var fired = 0;
            var timer = new Timer { LimitTime = 0.5f, FireDelegate = () => fired++ };
            var start = Time.time;
            // RunUntil steps frames until Update reports true. With a 0.5 s limit that takes about
            // 0.5 s of game time, allowing 0.04 s for frame granularity.
            Assert.That(PlayerLoop.RunUntil(timer.Update, 1f));
            Assert.That(Time.time - start, Is.EqualTo(0.5f).Within(0.04f));
            Wait(1f);
            // A whole second later, Update must report false and the delegate must have run
            // exactly once, so the timer does not fire again by itself.
            Assert.That(timer.Update() || fired != 1, Is.False, "completion is sticky until Reset");

            var done = new ResultStatus("done");
            var later = new ResultStatus("later");
            done.SetStatus(ResultStatus.Status.Ok);
            later.SetStatus(ResultStatus.Status.Processing);
            var reported = new List<object>();
            var completed = false;
            // Check reports each status's Owner as it turns Ok, then completes when all are Ok.
            // done is reported at once; later is reported only after it is set.
            ResultStatusChecker.Check(new[] { done, later }).Subscribe(s => reported.Add(s.Owner), () => completed = true);
            Wait(0.2f);
            later.SetStatus(ResultStatus.Status.Ok);
            Wait(0.1f);
            Assert.That(reported, Is.EqualTo(new[] { "done", "later" }));
            Assert.That(completed);

            // The manager is built from a Resources prefab. After DoDeleteAutomaticObjects the
            // registered object is gone and the manager survives.
            var deleter = Object.Instantiate(Resources.Load<GameObject>("AutomaticDeleteManager")).GetComponent<AutomaticDeleteManager>();
            var doomed = new GameObject("Doomed");
            deleter.RegisterToAutomaticDeletion(doomed);
            deleter.DoDeleteAutomaticObjects();
            Wait(0.1f);
            Assert.That(doomed == null && deleter != null);

            Prefabs.LoadTable(Path.Combine(AppContext.BaseDirectory, "scenes.json"));
            // The first call loads the scene. The second returns false and loads no copy, leaving
            // two scenes and one FrameworkTest.
            Assert.That(SceneUtility.SingularLoadScene("FrameworkTest"));
            Wait(0.1f);
            Assert.That(SceneUtility.SingularLoadScene("FrameworkTest"), Is.False);
            Wait(0.1f);
            Assert.That(SceneManager.sceneCount, Is.EqualTo(2));
            Assert.That(Object.FindObjectsOfType<FrameworkTest>(), Has.Length.EqualTo(1));
        }

        [Test]
        public void ProbabilityHonoursDecimalPercentsInEveryCultureAndZeroWeights()
        {
            var culture = CultureInfo.CurrentCulture;
            // A culture that writes decimals with a comma checks that a fractional percent still
            // gives its stated odds.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // A fixed seed makes the draws repeatable. 0.5 % of 20000 draws is 100 expected
                // hits; the range 60 to 140 allows for spread.
                Random.InitState(1);
                var hits = 0;
                for (var i = 0; i < 20000; i++)
                    if (ProbabilityCalclator.DetectFromPercent(0.5f)) hits++;
                Assert.That(hits, Is.InRange(60, 140), "0.5 % of 20000 draws");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            for (var i = 0; i < 200; i++)
            {
                Assert.That(ProbabilityCalclator.DetectFromPercent(100) && !ProbabilityCalclator.DetectFromPercent(0));
                // A zero weight must never be drawn, so in all 200 rounds the key weighted 3 is
                // the only result.
                Assert.That(ProbabilityCalclator.DetermineFromDict(new Dictionary<string, int> { { "never", 0 }, { "always", 3 } }), Is.EqualTo("always"));
            }
        }

        [Test]
        public void StatusCheckStopsAtTheFirstFailure()
        {
            var pending = new ResultStatus("pending");
            var failed = new ResultStatus("failed");
            failed.SetStatus(ResultStatus.Status.Failed);
            Exception error = null;
            var reported = 0;
            // The failed status ends the sequence with an exception whose ErrorObject is its
            // Owner. Nothing is reported, even after pending later turns Ok.
            ResultStatusChecker.Check(new[] { pending, failed }).Subscribe(_ => reported++, e => error = e);
            Wait(0.1f);
            pending.SetStatus(ResultStatus.Status.Ok);
            Wait(0.1f);
            Assert.That(((ResultStatusChecker.ResultStatusFaildEException)error).ErrorObject, Is.EqualTo("failed"));
            Assert.That(reported, Is.Zero);
        }

        [Test]
        public void SecondSingletonComponentIsRemovedAndTheFirstStays()
        {
            var first = Ui.Instance;
            Assert.That(first.name, Is.EqualTo("Ui (AG)"));
            // A second Ui component is removed within a frame and a message is logged; Instance
            // stays the first one.
            var second = new GameObject("Second").AddComponent<Ui>();
            Wait(0.1f);
            Assert.That(second == null && Ui.Instance == first);
            Assert.That(Log, Has.Some.Contains("は既に他のGameObjectにアタッチされているため"));
        }

        /// <summary>
        /// Carries the attribute read back below. Counted lacks it, and its lookup gives null.
        /// </summary>
        [Dependent(typeof(Ui))]
        private sealed class Dependant
        {
        }

        private sealed class Counted : Singleton<Counted>
        {
            public int Inits;
            /// <summary>
            /// Counts initialisations; the first read of Instance must run it exactly once.
            /// </summary>
            protected override void Init() => Inits++;
        }

        [Test]
        public void SmallHelpersFollowTheirRules()
        {
            var toggle = new BoolSwitch(true, false);
            // The switch returns its first value on the first read and its second value on every
            // later read.
            Assert.That(new[] { toggle.Value, toggle.Value, toggle.Value }, Is.EqualTo(new[] { true, false, false }));

            var go = new GameObject("Facing");
            Direction.SyncDirection(go, Direction.HorizontalDirectionEnum.Left);
            // Calling Left twice still leaves x at -1, so SyncDirection sets the facing rather
            // than toggling it.
            Direction.SyncDirection(go, Direction.HorizontalDirectionEnum.Left);
            Assert.That(go.transform.localScale.x, Is.EqualTo(-1f));
            Assert.That(Direction.ConvertNumberToHorizontalDirectionEnum(0), Is.EqualTo(Direction.HorizontalDirectionEnum.Right));

            Assert.That(Counted.Instance.Inits, Is.EqualTo(1));
            Assert.That(CustomAttributer.GetAttribute<DependentAttribute>(typeof(Dependant)).DependentTypes, Is.EqualTo(new[] { typeof(Ui) }));
            Assert.That(CustomAttributer.GetAttribute<DependentAttribute>(typeof(Counted)), Is.Null);

            var spriter = new MultipleSpriter();
            var sprites = spriter.GetSprite("Sheet");
            // Looking up the name Sheet_2 finds the same sprite as index 2. An unknown name and a
            // null array both give null.
            Assert.That(spriter.EqualSprite(sprites, "Sheet_2"), Is.SameAs(spriter.AtIndex(sprites, 2)));
            Assert.That(spriter.EqualSprite(sprites, "any"), Is.Null);
            Assert.That(spriter.RandomSprite(null), Is.Null);

            // The round trip through JsonUtility shows that LocalSccale is serialized with its
            // components intact.
            var saved = JsonUtility.FromJson<SimpleTransform>(JsonUtility.ToJson(new SimpleTransform { LocalSccale = new Vector3(2, 2, 2) }));
            Assert.That(saved.LocalSccale, Is.EqualTo(new Vector3(2, 2, 2)), "the components survive serialization");
        }
    }
}
