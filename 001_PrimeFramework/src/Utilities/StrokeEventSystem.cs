/*
 * Detects a back-and-forth stroking gesture on a dragged object and raises StrokeEvent once enough
 * left and right strokes have been counted. BeginOnDrag must run first: it allows the drag only
 * with exactly one touch and records the object's world position and the pointer's offset from it.
 * Each Draging call projects the pointer into world space at the object's screen depth and counts
 * a stroke when the point is far enough from the start in a new horizontal direction. EndDrag runs
 * one last Draging pass, then disables dragging and clears the counts.
 */
using System;
using PrimeFramework.Event;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrimeFramework.Utilities
{
    public class StrokeEventSystem
    {
        private Vector3 _screenPoint;
        private Vector3 _beginPoition;
        private Vector3 _offset;
        private float _lastTimeClick;
        private int _strokeLeftCount;
        private int _strokeRightCount;
        private readonly Eventer<PointerEventData> _strokeEventer = new Eventer<PointerEventData>();
        /// <summary>
        /// Measured in world units, from the position where the drag started.
        /// </summary>
        public float StrokeLength = 20;
        public int MaxStrokeCount = 3;
        public bool CompleteAndRestart = true;
        private Direction _direction = Direction.None;
        /// <summary>
        /// The last direction that counted a stroke; reset to None at each drag start so the first
        /// qualifying move always counts.
        /// </summary>
        private Direction _beginDirection;
        private bool _isStroked;

        public IEventerReader<PointerEventData> StrokeEvent => _strokeEventer;

        public bool CanDrag { get; private set; }

        private enum Direction
        {
            Left,
            Right,
            None
        }

        public void BeginOnDrag(PointerEventData eventData, GameObject targetGameObject)
        {
            // With any touch count other than one, this drag is blocked and Draging returns
            // immediately.
            CanDrag = InputController.TouchCount() == 1;
            if (!CanDrag)
                return;

            _beginDirection = Direction.None;
            // The object's screen z is kept so that later pointer positions convert back to world
            // points at the same distance from the camera.
            _screenPoint = Camera.main.WorldToScreenPoint(targetGameObject.transform.position);

            var curScreenX = Input.mousePosition.x;
            var curScreenY = Input.mousePosition.y;
            // Offset between the object and the pointer in world space, so the tracked position
            // follows the object rather than the pointer itself.
            _offset = targetGameObject.transform.position -
                      Camera.main.ScreenToWorldPoint(new Vector3(curScreenX, curScreenY, _screenPoint.z));
            _beginPoition = targetGameObject.transform.position;
        }

        public void Draging(PointerEventData eventData, GameObject targetGameObject)
        {
            if (!CanDrag || _isStroked)
                return;

            var ex = eventData.position.x;
            var ey = eventData.position.y;
            var curScreenPoint = new Vector3(ex, ey, _screenPoint.z);
            var curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + _offset;
            var offsetVector = curPosition - _beginPoition;
            var magnitude = offsetVector.magnitude;
            // A pointer exactly at the start gives zero magnitude and a NaN direction, which
            // Vector3Direction maps to Right; with a positive StrokeLength, the length check below
            // keeps that from counting.
            var normalized = offsetVector / magnitude;
            var vectorDirection = Vector3Direction(normalized);

            //チェック。ストロークの最短距離よりも移動していて、ストローク方向と違う場合かは、
            if (magnitude >= StrokeLength && _beginDirection != vectorDirection)
            {
                // Strokes must alternate: with StrokeLength 20, moving 25 units right of the start
                // counts Right, then 25 left counts Left, and staying on one side counts nothing
                // more.
                _beginDirection = vectorDirection;
                switch (vectorDirection)
                {
                    case Direction.Left:
                        _strokeLeftCount++;
                        break;
                    case Direction.Right:
                        _strokeRightCount++;
                        break;
                    case Direction.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Fires only when both sides reach MaxStrokeCount; with 3, that takes three Left and
            // three Right counts, such as six alternating sweeps.
            if (_strokeLeftCount >= MaxStrokeCount && _strokeRightCount >= MaxStrokeCount)
            {
                _strokeEventer.Observer().OnNext(eventData);
                //ストローク回数初期化して、ストローク監視再開
                if (CompleteAndRestart)
                {
                    _strokeLeftCount = _strokeRightCount = 0;
                    _isStroked = false;
                }
                else
                {
                    //ストローク完了フラグを立てて監視終了
                    _isStroked = true;
                }
            }
        }

        public void EndDrag(PointerEventData eventData, GameObject targetGameObject)
        {
            // Runs Draging once more so that a stroke finished at the final pointer position still
            // counts before everything is reset.
            Draging(eventData, targetGameObject);
            CanDrag = false;
            _strokeLeftCount = _strokeRightCount = 0;
            _isStroked = false;
        }

        /// <summary>
        /// Only the sign of x matters: a negative x is Left, and zero, a positive x or NaN is
        /// Right, so None is never returned.
        /// </summary>
        private Direction Vector3Direction(Vector3 direction)
        {
            return direction.x < 0 ? Direction.Left : Direction.Right;
        }
    }
}
