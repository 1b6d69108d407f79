/*
 * Rotates a target around its forward axis by a fixed step on each drag update, based on
 * horizontal pointer movement. BeginOnDrag records the starting x; each Draging call compares the
 * new x with the stored one and then stores it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrimeFramework.Utilities
{
    public class RotateEventSystem
    {
        private Vector3 _offset;
        private float _previousX;
        public float Power = 3;
        private Vector3 _screenPoint;
        private Vector3 _beginRotateVector3;

        public void BeginOnDrag(PointerEventData eventData, GameObject targetGameObject)
        {
            _previousX = eventData.position.x;
        }

        public void Draging(PointerEventData eventData, GameObject targetGameObject)
        {
            var ex = eventData.position.x;

            var direction = 1;
            // If x grows (moving right), the target turns by -Power degrees; a leftward move or no
            // movement at all turns it by +Power.
            if (_previousX - ex < 0)
            {
                direction = -1;
            }

            targetGameObject.transform.Rotate(Vector3.forward, direction * Power);
            _previousX = ex;
        }
    }
}
