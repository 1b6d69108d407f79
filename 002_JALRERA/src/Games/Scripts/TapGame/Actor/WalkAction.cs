/*
 * Moves an object in a straight line with iTween, taking the duration from the distance, and
 * reports each walk's start and end through two events. Walk stores the moved object so that
 * OnComplete and Stop can report it. SdActor uses StartEvent to face the walk direction and
 * CompleteEvent to chain its next walk.
 */
using System;
using PrimeFramework.Event;
using UniRx;
using UnityEngine;

namespace Games.Scripts.TapGame.Actor
{
    public class WalkAction : MonoBehaviour
    {
        /// <summary>
        /// Longest walk time in seconds, reached once the distance is at least walkLerp.
        /// </summary>
        private const float MoveTimeLerp = 1000f;

        private GameObject _target;

        private readonly Eventer<GameObject> _stopEventer = new Eventer<GameObject>();
        private readonly Eventer<Tuple<Vector3, Vector3>> _startEvent = new Eventer<Tuple<Vector3, Vector3>>();

        public IEventerReader<GameObject> CompleteEvent => _stopEventer;
        public IEventerReader<Tuple<Vector3, Vector3>> StartEvent => _startEvent;

        public void Walk(GameObject target, Vector3 startPosition, Vector3 targetPosition, int walkLerp)
        {
            _target = target;
            // The object jumps to the start point before the tween begins.
            _target.transform.position = startPosition;
            var distance = (startPosition - targetPosition).magnitude;
            // InverseLerp clamps to 0..1, so a distance of 1 or less takes no time; a distance of
            // 1001 with a walkLerp of 2001 gives 0.5 × 1000 = 500 seconds.
            var time = Mathf.InverseLerp(1, walkLerp, distance) * MoveTimeLerp;

            // The completion callback is looked up on this component's object, not on the moved
            // target.
            iTween.MoveTo(target,
                iTween.Hash("position", targetPosition, "time", time,
                    "easetype",
                    iTween.EaseType.linear,
                    "oncompletetarget", gameObject, "oncomplete", "OnComplete")
            );
            _startEvent.Observer().OnNext(new Tuple<Vector3, Vector3>(startPosition,targetPosition));
        }
        private void OnComplete()
        {
            _stopEventer.Observer().OnNext(_target);
        }
        public void Stop()
        {
            if (_target == null)
            {
                return;
            }
            iTween.Stop(_target, "move");
            // Raises the walker itself; the field is cleared first, as a listener may start the
            // next walk.
            var target = _target;
            _target = null;
            _stopEventer.Observer().OnNext(target);
        }
    }
}
