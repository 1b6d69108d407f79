/*
 * Holds a copy of a Transform's world position, world Euler angles and local scale in plain
 * serializable fields. SetInTransform or Save fills the copy from a Transform, and Apply writes it
 * back.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Actor
{
    [Serializable]
    public sealed class ActorTransform
    {
        public float           EulerAnglesX;
        public float           EulerAnglesY;
        public float           EulerAnglesZ;
        /// <summary>
        /// With these defaults, Apply on a fresh instance moves the object to the origin with zero
        /// rotation and unit scale.
        /// </summary>
        public Vector3         Position     = Vector3.zero;
        public Vector3         Scale        = Vector3.one;
        
        public void SetInTransform(Transform transform)
        {
            Position     = transform.position;
            EulerAnglesX = transform.eulerAngles.x;
            EulerAnglesY = transform.eulerAngles.y;
            EulerAnglesZ = transform.eulerAngles.z;
            Scale        = transform.localScale;
        }
        
        public void Apply(Transform transform)
        {
            transform.position    = Position;
            // Rotation is rebuilt from the three stored angles, and Unity may read back different
            // but equivalent angles.
            transform.eulerAngles = new Vector3(EulerAnglesX, EulerAnglesY, EulerAnglesZ);
            transform.localScale  = Scale;
        }
        
        public void Save(Transform transform)
        {
            Position              = transform.position;
            // Reads eulerAngles once into a local, but stores the same values as SetInTransform.
            Vector3 eulerAngles = transform.eulerAngles;
            EulerAnglesX         = eulerAngles.x;
            EulerAnglesY         = eulerAngles.y;
            EulerAnglesZ         = eulerAngles.z;
            Scale                 = transform.localScale;
        }
    }
}
