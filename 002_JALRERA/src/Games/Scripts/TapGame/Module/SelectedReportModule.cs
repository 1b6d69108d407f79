/*
 * Relays pointer, drag, stroke and tap input for a target GameObject to subscribers. Each public
 * method packs its target and event data into a new Tuple and pushes it through the matching
 * Eventer's observer. The methods keep no state and do no filtering, so every call produces
 * exactly one notification on exactly one Eventer. Stroke events run parallel to the drag events
 * but are kept separate from them.
 */
using System;
using PrimeFramework.Event;
using static PrimeFramework.Utilities.TapEventSystem;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Games.Scripts.TapGame.Module
{
    public class SelectedReportModule : PrimeFramework.Event.IndependentModule
    {
        /// <summary>
        /// Subscribers listen on these Eventers; the pointer-based ones carry Unity's
        /// PointerEventData, while OnTapEvent carries TapEventData from TapEventSystem.
        /// </summary>
        public Eventer<Tuple<GameObject, PointerEventData>> OnBeginDragEvent = new Eventer<Tuple<GameObject, PointerEventData>>();
        public Eventer<Tuple<GameObject, PointerEventData>> OnDragEvent = new Eventer<Tuple<GameObject, PointerEventData>>();
        public Eventer<Tuple<GameObject, PointerEventData>> OnEndDragEvent = new Eventer<Tuple<GameObject, PointerEventData>>();
        public Eventer<Tuple<GameObject, PointerEventData>> OnPointerUpEvent = new Eventer<Tuple<GameObject, PointerEventData>>();
        public Eventer<Tuple<GameObject, PointerEventData>> OnPointerDownEvent = new Eventer<Tuple<GameObject, PointerEventData>>();
        public Eventer<Tuple<GameObject, TapEventData>> OnTapEvent = new Eventer<Tuple<GameObject, TapEventData>>();
        
        /// <summary>
        /// Stroke events share the drag events' payload type, but only OnBeginStroke, OnStroke and
        /// OnEndStroke raise them; the drag methods never do.
        /// </summary>
        public Eventer<Tuple<GameObject, PointerEventData>> OnBeginStrokeEvent = new Eventer<Tuple<GameObject, PointerEventData>>();
        public Eventer<Tuple<GameObject, PointerEventData>> OnStrokeEvent = new Eventer<Tuple<GameObject, PointerEventData>>();
        public Eventer<Tuple<GameObject, PointerEventData>> OnEndStrokeEvent = new Eventer<Tuple<GameObject, PointerEventData>>();

        public void OnBeginStroke(GameObject target, PointerEventData eventData)
        {
            // The target is Item1 of the tuple and the event data is Item2, the same layout every
            // method here uses.
            OnBeginStrokeEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }

        public void OnBeginDrag(GameObject target, PointerEventData eventData)
        {
            OnBeginDragEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }

        public void OnDrag(GameObject target, PointerEventData eventData)
        {
            OnDragEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }
        
        public void OnStroke(GameObject target, PointerEventData eventData)
        {
            OnStrokeEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }

        public void OnEndDrag(GameObject target, PointerEventData eventData)
        {
            OnEndDragEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }

        public void OnEndStroke(GameObject target, PointerEventData eventData)
        {
            OnEndStrokeEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }

        public void OnPointerUp(GameObject target, PointerEventData eventData)
        {
            OnPointerUpEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }

        public void OnPointerDown(GameObject target, PointerEventData eventData)
        {
            OnPointerDownEvent.Observer().OnNext(new Tuple<GameObject, PointerEventData>(target, eventData));
        }

        /// <summary>
        /// Tap is the only method whose payload is TapEventData, so OnTapEvent subscribers read a
        /// different Item2 type than subscribers of the other Eventers.
        /// </summary>
        public void OnTap(GameObject target, TapEventData data)
        {
            OnTapEvent.Observer().OnNext(new Tuple<GameObject, TapEventData>(target, data));
        }
    }
}
