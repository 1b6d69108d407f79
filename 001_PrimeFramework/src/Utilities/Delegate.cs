/*
 * Collects delegate signatures for callbacks carrying a Vector2, bool, float, KeyCode, GameObject,
 * string or no value. Each payload comes in two forms: the value alone, and the value preceded by
 * a GameObject argument.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Utilities
{
    public static class Delegate
    {
        public delegate void VectorDelegate(Vector2 value);

        public delegate void VectorGameObjectDelegate(GameObject gameObject, Vector2 value);

        public delegate void BoolDelegate(bool value);

        public delegate void BoolGameObjectDelegate(GameObject gameObject, bool value);

        public delegate void FloatDelegate(float value);

        public delegate void FloatGameObjectDelegate(GameObject gameObject, float value);

        public delegate void KeyCodeDelegate(KeyCode value);

        public delegate void KeyCodeGameObjectDelegate(GameObject gameObject, KeyCode value);

        /// <summary>
        /// ObjectDelegate's value is a GameObject, not a System.Object.
        /// </summary>
        public delegate void ObjectDelegate(GameObject value);

        public delegate void ObjectGameObjectDelegate(GameObject gameObject, GameObject value);

        public delegate void StringDelegate(string value);

        public delegate void StringGameObjectDelegate(GameObject gameObject, string value);

        /// <summary>
        /// VoidDelegate takes no arguments; Timer uses it as the type of its FireDelegate callback.
        /// </summary>
        public delegate void VoidDelegate();

        public delegate void VoidGameObjectDelegate(GameObject gameObject);
    }
}
