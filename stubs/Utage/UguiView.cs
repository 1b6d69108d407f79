// Stand-in for Utage's UI views: Open/Close show and hide the object and call the subclass's own
// OnOpen, OnBeginClose and OnClose by name, as messages.
using UnityEngine;
using UnityEngine.Hosting;

namespace Utage
{
    /// <summary>A UI screen opened and closed as a whole.</summary>
    public class UguiView : MonoBehaviour
    {
        private CanvasGroup _canvasGroup;

        /// <summary>The object's CanvasGroup (added when it has none).</summary>
        public CanvasGroup CanvasGroup
        {
            get
            {
                if (_canvasGroup == null) _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null) _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                return _canvasGroup;
            }
        }

        /// <summary>Shows the object, then calls OnOpen.</summary>
        public void Open()
        {
            gameObject.SetActive(true);
            PlayerLoop.Invoke(this, "OnOpen", null);
        }

        /// <summary>Calls OnBeginClose, hides the object, then calls OnClose; a hidden view stays as it is.</summary>
        public void Close()
        {
            if (!gameObject.activeSelf) return;
            PlayerLoop.Invoke(this, "OnBeginClose", null);
            gameObject.SetActive(false);
            PlayerLoop.Invoke(this, "OnClose", null);
        }
    }
}
