/*
 * Scales a target uniformly by a small fraction on each drag update: it grows when the pointer
 * moves right, shrinks when it moves left, and is clamped to MinSize and MaxSize. BeginOnDrag
 * records the starting x; each Draging call compares the new x with the stored one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrimeFramework.Utilities
{
    public class ScaleEventSystem
    {
        private Vector3 _offset;
        private float _previousX;
        public float Power = 0.04f;
        private Vector3 _screenPoint;
        private Vector3 _beginRotateVector3;
        public float MinSize = 0.3f;
        public float MaxSize = 3f;

        public void BeginOnDrag(PointerEventData eventData, GameObject targetGameObject)
        {
            _previousX = eventData.position.x;
        }

        public void Draging(PointerEventData eventData, GameObject targetGameObject)
        {
            var ex = eventData.position.x;

            var direction = 1f;
            if (_previousX - ex > 0)
            {
                direction = -1;
            }
            else if (_previousX - ex == 0)
            {
                direction = 0;
            }

            // Example: with Power 0.04, a rightward move multiplies a scale of 1 by 1.04, a
            // leftward move by 0.96, and no movement leaves it unchanged.
            var nextVec = targetGameObject.transform.localScale * (1 + direction * Power);
            // When any axis leaves the range, all three axes are set to that bound, so a
            // non-uniform scale becomes uniform. The minimum is checked first.
            if (nextVec.x < MinSize || nextVec.y < MinSize || nextVec.z < MinSize)
            {
                nextVec = new Vector3(MinSize, MinSize, MinSize);
            }
            else if (nextVec.x > MaxSize || nextVec.y > MaxSize || nextVec.z > MaxSize)
            {
                nextVec = new Vector3(MaxSize, MaxSize, MaxSize);
            }

            targetGameObject.transform.localScale = nextVec;

            _previousX = ex;
        }
    }
}
