using System;
using UnityEngine;

namespace PrimeFramework.Utilities.Extends
{
    /// <summary>
    /// Extension methods shared by the framework and the game.
    /// </summary>
    public static class ObjectExtends
    {
        /// <summary>
        /// Returns the cached component, looking it up and caching it while the cache is empty.
        /// </summary>
        public static T GetCacheComponent<T>(this Component component, ref T cache) where T : Component
        {
            if (cache == null)
            {
                cache = component.GetComponent<T>();
            }

            return cache;
        }

        /// <summary>
        /// Casts without throwing; IsSuccess tells whether the object is a T.
        /// </summary>
        public static CastResult<T> ToCast<T>(this object source)
        {
            return source is T ? new CastResult<T>(true, (T) source) : new CastResult<T>(false, default(T));
        }

        /// <summary>
        /// The enum value as its underlying number.
        /// </summary>
        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }

    /// <summary>
    /// Result of ToCast.
    /// </summary>
    public struct CastResult<T>
    {
        public CastResult(bool isSuccess, T result)
        {
            IsSuccess = isSuccess;
            Result = result;
        }

        public bool IsSuccess { get; private set; }

        public T Result { get; private set; }
    }
}
