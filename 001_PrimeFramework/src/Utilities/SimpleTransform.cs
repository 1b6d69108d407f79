/*
 * Stores position, local scale and Euler angles as serializable float triples and exposes them as
 * Vector3 properties. The defaults are zero position, zero rotation and unit scale. Each getter
 * builds a new Vector3, so changing a returned value leaves the stored one as it was.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Utilities
{
    [Serializable]
    public class SimpleTransform
    {
        [SerializeField] private SimpleVector3 _position = new SimpleVector3(Vector3.zero);
        [SerializeField] private SimpleVector3 _localScale = new SimpleVector3(Vector3.one);
        [SerializeField] private SimpleVector3 _eulerAngles = new SimpleVector3(Vector3.zero);

        public Vector3 Position
        {
            get { return _position.GetVector3(); }
            set { _position.SetVector3(value); }
        }

        public Vector3 LocalSccale
        {
            get { return _localScale.GetVector3(); }
            set { _localScale.SetVector3(value); }
        }

        public Vector3 EulerAngles
        {
            get { return _eulerAngles.GetVector3(); }
            set { _eulerAngles.SetVector3(value); }
        }
    }
}
