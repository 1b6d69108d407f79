using UnityEngine;

namespace PrimeFramework.Utilities
{
    /// <summary>
    /// Input helpers that treat touches and the mouse alike.
    /// </summary>
    public static class InputController
    {
        /// <summary>
        /// The number of touches; without touches, a held mouse button counts as one.
        /// </summary>
        public static int TouchCount()
        {
            if (Input.touchCount > 0)
            {
                return Input.touchCount;
            }

            return Input.GetMouseButton(0) ? 1 : 0;
        }
    }
}
