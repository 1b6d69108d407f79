/*
 * Helpers that treat the sign of a GameObject's local x scale as its horizontal facing and flip it
 * when needed.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Utilities
{
    public static class Direction
    {
        public enum HorizontalDirectionEnum
        {
            Left,
            Right
        }

        public static void InvertHorizontally(GameObject gameObject)
        {
            gameObject.transform.localScale = new Vector3(
                gameObject.transform.localScale.x * -1, gameObject.transform.localScale.y,
                gameObject.transform.localScale.z);
        }


        public static HorizontalDirectionEnum GetHorizontalDirection(GameObject gameObject)
        {
            // Mathf.Sign returns 1 for zero, so a zero x scale counts as Right.
            return Mathf.Sign(gameObject.transform.localScale.x) > 0
                ? HorizontalDirectionEnum.Right
                : HorizontalDirectionEnum.Left;
        }

        public static void SyncDirection(GameObject gameObject, HorizontalDirectionEnum horizontalDirectionEnum)
        {
            // Flips only on a mismatch, so calling this twice with the same direction leaves the
            // object unchanged.
            if (GetHorizontalDirection(gameObject) != horizontalDirectionEnum)
            {
                InvertHorizontally(gameObject);
            }
        }

        public static HorizontalDirectionEnum ConvertNumberToHorizontalDirectionEnum(float convertNumber)
        {
            HorizontalDirectionEnum horizontalDirectionEnum;

            // Zero maps to Right, and -0.5 gives Left. float.CompareTo orders NaN below every
            // number, so NaN also gives Left.
            if (convertNumber.CompareTo(0) >= 0)
            {
                horizontalDirectionEnum = HorizontalDirectionEnum.Right;
            }
            else
            {
                horizontalDirectionEnum = HorizontalDirectionEnum.Left;
            }
            
            return horizontalDirectionEnum;
        }
    }
}
