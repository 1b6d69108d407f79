// Stand-in for Utage's system UI: the loading indicator, shown while any object asks for it.
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    public class SystemUi : MonoBehaviour
    {
        private static SystemUi _instance;
        private readonly HashSet<Object> _indicatorRequests = new HashSet<Object>();

        /// <summary>The scene's SystemUi, or null when there is none.</summary>
        public static SystemUi GetInstance()
        {
            if (_instance == null) _instance = FindObjectOfType<SystemUi>();
            return _instance;
        }

        /// <summary>True while some object has asked for the indicator.</summary>
        public bool IsIndicatorOn => _indicatorRequests.Count > 0;

        public void StartIndicator(Object obj) => _indicatorRequests.Add(obj);

        public void StopIndicator(Object obj) => _indicatorRequests.Remove(obj);
    }

    /// <summary>Base of Utage's input colliders (only named by the game).</summary>
    public class UiInputColliderBase : MonoBehaviour
    {
    }
}
