/*
 * Exercises the actor layer. ActorControlModule wakes and sleeps single actors through its
 * eventers, and three value helpers keep their limits: ActorTransform, Actor2DOrder and
 * ActorCommonEdit. FrameworkTestActor writes each event it hears into Heard. That lets the tests
 * compare event order and the IsAWake state at the moment of each event as plain string lists.
 */
using System.Collections.Generic;
using NUnit.Framework;
using PrimeFramework.Actor;
using PrimeFramework.Actor.CommonOperator;
using PrimeFramework.Actor.Edit;
using PrimeFramework.Common.Manager;
using PrimeFramework.Common.Module;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;

namespace Game.Tests
{
    public class FrameworkActorTest : PlayerFixture
    {
        /// <summary>
        /// Subscribes in InitializeSubscribe to the instantiate, awake and sleep eventers,
        /// recording IsAWake as it reads when each event fires.
        /// </summary>
        public class FrameworkTestActor : EditableActor
        {
            public readonly List<string> Heard = new List<string>();

            protected override void InitializeSubscribe()
            {
                InstantiateEventer.OnEventAsObservable.Subscribe(_ => Heard.Add("instantiated"));
                // The expected awake True and sleep False show that IsAWake is already updated
                // when the eventer fires.
                AwakeEventer.OnEventAsObservable.Subscribe(a => Heard.Add("awake " + a.IsAWake));
                SleepEventer.OnEventAsObservable.Subscribe(a => Heard.Add("sleep " + a.IsAWake));
            }
        }

        [Test]
        public void ControlModuleWakesAndSleepsOnlyTheNamedActor()
        {
            var actor = new GameObject("Actor").AddComponent<FrameworkTestActor>();
            var other = new GameObject("Other").AddComponent<FrameworkTestActor>();
            Assert.That(actor.CenterComponent, Is.Not.Null, "an editable actor carries its CenterComponent");
            Wait(0.1f);
            ActorControlModule module = null;
            // module is used on the next line without waiting, so Bind has to deliver it during
            // Subscribe.
            Container.Bind<ActorManager, ActorControlModule>().Subscribe(m => module = m);

            // The actor passed to OnNext is the only one woken; other stays asleep and has heard
            // only its instantiate event.
            module.ActorWake.Observer().OnNext(actor);
            Assert.That(actor.IsAWake && !other.IsAWake);
            module.ActorSleep.Observer().OnNext(actor);
            Assert.That(actor.IsAWake, Is.False);
            Assert.That(actor.Heard, Is.EqualTo(new[] { "instantiated", "awake True", "sleep False" }));
            Assert.That(other.Heard, Is.EqualTo(new[] { "instantiated" }));

            // Once the destroyed object is gone, waking it adds nothing to Heard, so its
            // subscriptions ended with it.
            Object.Destroy(other.gameObject);
            Wait(0.1f);
            module.ActorWake.Observer().OnNext(other);
            Assert.That(other.Heard, Has.Count.EqualTo(1), "a destroyed actor no longer listens");

            // GenerationId is 32 lowercase hex characters and stays the same across reads.
            var id = actor.GenerationId;
            Assert.That(id, Does.Match("^[0-9a-f]{32}$"));
            Assert.That(actor.GenerationId, Is.EqualTo(id));
            Assert.That(actor.ActorCommonInformation.Category, Is.EqualTo("Default"));
        }

        [Test]
        public void ActorOperatorsKeepTheirLimits()
        {
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(1, 0, 0);
            var child = new GameObject("Child").transform;
            child.SetParent(parent);
            child.position = new Vector3(3, 2, 0);
            child.localScale = new Vector3(2, 2, 2);
            var snapshot = new ActorTransform();
            snapshot.Save(child);
            child.position = Vector3.zero;
            child.localScale = Vector3.one;
            // Apply restores the saved world position, (3,2,0) under a parent at (1,0,0), and the
            // local scale (2,2,2).
            snapshot.Apply(child);
            Assert.That(child.position, Is.EqualTo(new Vector3(3, 2, 0)));
            Assert.That(child.localScale, Is.EqualTo(new Vector3(2, 2, 2)));

            var renderer = child.gameObject.AddComponent<Renderer>();
            var order = new Actor2DOrder { ActorOrderInLayer = 15 };
            // Called on the parent, this sets the renderer on the child; 15 comes out as MaxOrder,
            // clamped.
            order.SetActorOrderInLayer(parent.gameObject);
            Assert.That(renderer.sortingOrder, Is.EqualTo(Actor2DOrder.MaxOrder));
            // A negative value reads back as MinOrder, so the setter clamps as well.
            order.ActorOrderInLayer = -3;
            Assert.That(order.ActorOrderInLayer, Is.EqualTo(Actor2DOrder.MinOrder));

            var edit = new ActorCommonEdit();
            // Denying all after allowing turns off delete, rotate and scale, but move and
            // front-surface stay allowed.
            edit.SetBasicOptionAllow();
            edit.SetAllBasicOptionDenied();
            Assert.That(!edit.CanDelete && !edit.CanRotate && !edit.CanScale && edit.CanMove && edit.CanFrontSurface);
        }
    }
}
