/*
 * Holds x, y and z in serialized private floats so a vector can be kept by Unity serialization,
 * and converts to and from Vector3 on demand. The properties and SetVector3 write the same three
 * fields.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Utilities
{
    [Serializable]
    public class SimpleVector3
    {
        /// <summary>
        /// Leaves all three components at zero.
        /// </summary>
        public SimpleVector3()
        {
        }

        public SimpleVector3(Vector3 position)
        {
            SetVector3(position);
        }

        [SerializeField] private float _x;
        [SerializeField] private float _y;
        [SerializeField] private float _z;

        public float X { get { return _x; } set { _x = value; } }

        public float Y { get { return _y; } set { _y = value; } }

        public float Z { get { return _z; } set { _z = value; } }

        /// <summary>
        ///     Vector3 からX、Y、Z を取り出して、変数に代入する。
        /// </summary>
        /// <param name="position">VECTOR3</param>
        public void SetVector3(Vector3 position)
        {
            X = position.x;
            Y = position.y;
            Z = position.z;
        }

        /// <summary>
        ///     X、Y、ZをVarctor3 に変換してから返す。
        /// </summary>
        /// <returns>VECTOR3</returns>
        public Vector3 GetVector3()
        {
            // Returns a new Vector3 on each call; editing it does not update the stored fields.
            return new Vector3(X, Y, Z);
        }
    }
}
