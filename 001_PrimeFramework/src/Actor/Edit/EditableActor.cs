/*
 * Base for actors that are woken and put to sleep through the shared ActorControlModule under
 * ActorManager. In Start, the subclass first sets up its own subscriptions. The module is then
 * fetched or created, and its wake and sleep events, filtered to this actor, update IsAWake and
 * are raised again on this actor's own eventers. Last, the instantiate eventer fires once. The
 * module subscriptions end with this component through AddTo.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PrimeFramework.Actor.CommonOperator;
using PrimeFramework.Common.Manager;
using PrimeFramework.Common.Module;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Utilities.Extends;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Actor.Edit
{
    [Serializable]
    [RequireComponent(typeof(CenterComponent))]
    public abstract class EditableActor : ActorBase, ISubcriber
    {
        /// <summary>
        /// Reflects the last wake or sleep event aimed at this actor, and stays false until the
        /// first wake arrives.
        /// </summary>
        public bool IsAWake { get; private set; }

        public ActorCommonEdit ActorCommonEdit;

        private readonly Eventer<EditableActor> _awakeEventer = new Eventer<EditableActor>();
        private readonly Eventer<EditableActor> _sleepEventer = new Eventer<EditableActor>();
        /// <summary>
        /// These are plain subjects, so anyone who subscribes after Start has run misses the single
        /// instantiate notification.
        /// </summary>
        private readonly Eventer<Unit> _instantiateEventer = new Eventer<Unit>();

        private CenterComponent _centerComponent;

        public CenterComponent CenterComponent => this.GetCacheComponent(ref _centerComponent);

        public IEventerReader<EditableActor> AwakeEventer => _awakeEventer;

        public IEventerReader<EditableActor> SleepEventer => _sleepEventer;

        public IEventerReader<Unit> InstantiateEventer => _instantiateEventer;

        private void Start()
        {
            // Runs before the binding so that a subclass can subscribe to the three eventers in
            // time for the instantiate signal.
            InitializeSubscribe();

            // Bind does nothing until subscribed; the trailing Subscribe fetches or creates the
            // manager and module and runs Do at once.
            Container.Bind<ActorManager, ActorControlModule>(this)
                     .Do(module =>
                         {
                             // The module's events are shared by all actors, so each actor keeps
                             // just the ones that carry itself.
                             module.ActorWake
                                   .OnEventAsObservable
                                   .Where(actor => actor == this)
                                   .Subscribe(actor =>
                                              {
                                                  IsAWake = true;
                                                  _awakeEventer.Observer()
                                                               .OnNext(actor);
                                              })
                                   .AddTo(this);

                             module.ActorSleep
                                   .OnEventAsObservable
                                   .Where(actor => actor == this)
                                   .Subscribe(actor =>
                                              {
                                                  IsAWake = false;
                                                  _sleepEventer.Observer()
                                                               .OnNext(actor);
                                              })
                                   .AddTo(this);
                         })
                     .Subscribe();

            _instantiateEventer.Observer()
                               .OnNext(Unit.Default);
        }

        [SuppressMessage("ReSharper", "ParameterHidesMember")]
        protected abstract void InitializeSubscribe();
    }
}
