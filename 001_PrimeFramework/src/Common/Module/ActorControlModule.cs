/*
 * Module that carries actor wake and sleep events; every subscribed EditableActor sees each event
 * and keeps only those naming itself.
 */
using PrimeFramework.Actor.Edit;
using PrimeFramework.Event;
using UnityEngine;

namespace PrimeFramework.Common.Module
{
    public class ActorControlModule : MonoBehaviour, IIndependentModule, IModular
    {
        public Eventer<EditableActor> ActorSleep = new Eventer<EditableActor>();

        public Eventer<EditableActor> ActorWake  = new Eventer<EditableActor>();

        public string Note { get; set; }
    }
}
