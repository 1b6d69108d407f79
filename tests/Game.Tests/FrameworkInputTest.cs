/*
 * Drives the tap, drag, rotate, scale and stroke gesture systems with PointerEventData built by
 * At, and with mouse button 0 set through Input. Gestures act only while that button is held, so
 * TearDown releases it and resets the mouse position; the next test then starts with no touch.
 * SetUp places a camera and a fresh Target object at the origin for each test.
 */
using System.Collections.Generic;
using NUnit.Framework;
using PrimeFramework.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Tests
{
    public class FrameworkInputTest : PlayerFixture
    {
        private GameObject _target;

        [SetUp]
        public void PlaceCameraAndTarget()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            _target = new GameObject("Target");
        }

        [TearDown]
        public void Release()
        {
            Input.SetMouseButton(0, false);
            Input.mousePosition = Vector3.zero;
        }

        /// <summary>
        /// Every event presses the target with one click at the given screen point.
        /// </summary>
        private PointerEventData At(float x, float y) => new PointerEventData { pointerPress = _target, position = new Vector2(x, y), clickCount = 1 };

        [Test]
        public void PointerEventsTapDragRotateAndScaleTheTarget()
        {
            Input.SetMouseButton(0, true);
            var tap = new TapEventSystem();
            var taps = new List<TapEventSystem.TapEventData>();
            tap.OnTapAsObservable.Subscribe(taps.Add);
            var down = At(0, 0);
            tap.OnPointerDown(down);
            // 0.1 seconds between down and up counts as a tap; the 0.4 seconds in the other test
            // does not.
            Wait(0.1f);
            var up = At(0, 0);
            tap.OnPointerUp(up);
            Assert.That(taps, Has.Count.EqualTo(1));
            Assert.That(taps[0].DownData, Is.SameAs(down));
            Assert.That(taps[0].UpData, Is.SameAs(up));

            _target.transform.position = new Vector3(5, 5, 0);
            var drag = new DragEventSystem();
            // The grab at (4,4) is one unit from the target at (5,5), so that offset stays: a
            // release at (10,8) leaves the target at (11,9).
            drag.BeginOnDrag(At(4, 4), _target);
            drag.Draging(At(10, 4), _target);
            drag.EndDrag(At(10, 8), _target);
            Assert.That(_target.transform.position, Is.EqualTo(new Vector3(11, 9, 0)), "the grab point stays under the pointer");
            Assert.That(drag.CanDrag, Is.False);

            var rotate = new RotateEventSystem();
            rotate.BeginOnDrag(At(0, 0), _target);
            rotate.Draging(At(10, 0), _target);
            rotate.Draging(At(10, 0), _target);
            rotate.Draging(At(5, 0), _target);
            // Right is -Power, still is +Power and left is +Power, which sums to +Power; z reads
            // 3, so each step is 3 degrees.
            Assert.That(_target.transform.eulerAngles.z, Is.EqualTo(3f), "right turns by -Power, still or left by +Power");

            var scale = new ScaleEventSystem();
            scale.BeginOnDrag(At(0, 0), _target);
            // Each horizontal step right multiplies the scale by 1.04 and each step left by 0.96;
            // a purely vertical step leaves it.
            scale.Draging(At(10, 0), _target);
            Assert.That(_target.transform.localScale.x, Is.EqualTo(1.04f).Within(1e-5));
            scale.Draging(At(5, 0), _target);
            Assert.That(_target.transform.localScale.x, Is.EqualTo(1.04f * 0.96f).Within(1e-5));
            scale.Draging(At(5, 10), _target);
            Assert.That(_target.transform.localScale.x, Is.EqualTo(1.04f * 0.96f).Within(1e-5), "a drag with no horizontal move keeps the scale");
        }

        [Test]
        public void GesturesNeedOneTouchAndKeepTheirLimits()
        {
            var tap = new TapEventSystem();
            var taps = 0;
            tap.OnTapAsObservable.Subscribe(_ => taps++);
            tap.OnPointerDown(At(0, 0));
            tap.OnPointerUp(At(0, 0));
            var drag = new DragEventSystem();
            drag.BeginOnDrag(At(0, 0), _target);
            drag.Draging(At(10, 0), _target);
            // With the button up, neither the tap nor the drag does anything.
            Assert.That(taps == 0 && _target.transform.position == Vector3.zero, "nothing happens without a touch");

            Input.SetMouseButton(0, true);
            tap.OnPointerDown(At(0, 0));
            Wait(0.4f);
            tap.OnPointerUp(At(0, 0));
            // 0.4 seconds is longer than IntervalAction, so the release is not a tap.
            Assert.That(taps, Is.Zero, "a release after IntervalAction is no tap");

            var scale = new ScaleEventSystem();
            scale.BeginOnDrag(At(0, 0), _target);
            // The scale is set after Begin, so one growth step takes x to about 3.07; all axes
            // then snap to MaxSize, which is 3.
            _target.transform.localScale = new Vector3(2.95f, 1, 1);
            scale.Draging(At(10, 0), _target);
            Assert.That(_target.transform.localScale, Is.EqualTo(new Vector3(3, 3, 3)), "an axis past MaxSize snaps all axes to it");

            // With CompleteAndRestart false, the stroke system fires once and then stops watching.
            var stroke = new StrokeEventSystem { CompleteAndRestart = false };
            var strokes = 0;
            stroke.StrokeEvent.OnEventAsObservable.Subscribe(_ => strokes++);
            stroke.BeginOnDrag(At(0, 0), _target);
            var start = _target.transform.position.x;
            // Five alternating moves of 30 either side of the start are not enough to fire; the
            // three moves below complete the count.
            for (var i = 0; i < 5; i++) stroke.Draging(At(start + (i % 2 == 0 ? 30 : -30), 0), _target);
            Assert.That(strokes, Is.Zero);
            stroke.Draging(At(start - 30, 0), _target);
            stroke.Draging(At(start + 30, 0), _target);
            stroke.Draging(At(start - 30, 0), _target);
            Assert.That(strokes, Is.EqualTo(1), "three strokes each way fire once, then watching stops");
        }
    }
}
