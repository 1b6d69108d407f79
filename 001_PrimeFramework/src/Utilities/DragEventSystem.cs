using UnityEngine;
using UnityEngine.EventSystems;

namespace PrimeFramework.Utilities
{
    /// <summary>
    /// Moves a target with a single-touch drag, keeping the point where it was grabbed under the
    /// pointer.
    /// </summary>
    public class DragEventSystem
    {
        private Vector3 _screenPoint;
        private Vector3 _offset;

        public bool CanDrag { get; private set; }

        public void BeginOnDrag(PointerEventData eventData, GameObject targetGameObject)
        {
            // Only single-touch drags move the target; multi-touch disables it until the next begin.
            CanDrag = InputController.TouchCount() == 1;
            if (!CanDrag)
                return;

            _screenPoint = Camera.main.WorldToScreenPoint(targetGameObject.transform.position);
            _offset = targetGameObject.transform.position -
                      Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, _screenPoint.z));
        }

        public void Draging(PointerEventData eventData, GameObject targetGameObject)
        {
            if (!CanDrag)
                return;

            var curScreenPoint = new Vector3(eventData.position.x, eventData.position.y, _screenPoint.z);
            targetGameObject.transform.position = Camera.main.ScreenToWorldPoint(curScreenPoint) + _offset;
        }

        public void EndDrag(PointerEventData eventData, GameObject targetGameObject)
        {
            // The release point is applied as a final move before the drag ends.
            Draging(eventData, targetGameObject);
            CanDrag = false;
        }
    }
}
