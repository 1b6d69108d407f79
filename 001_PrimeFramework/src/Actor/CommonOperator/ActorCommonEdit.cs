/*
 * Holds editing permissions and scale limits for an actor, with two presets that switch the
 * permission flags in bulk. Neither preset changes the scale limits.
 */
using System;

namespace PrimeFramework.Actor.CommonOperator
{
    [Serializable]
    public sealed class ActorCommonEdit
    {
        public float MaxScale { get; set; }

        public float MinScale { get; set; }

        public bool CanDelete { get; set; }

        public bool CanRotate { get; set; }

        public bool CanScale { get; set; }

        public bool CanMove { get; set; }

        public bool CanFrontSurface { get; set; }

        public bool CanBackSurface { get; set; }

        public void SetAllBasicOptionDenied()
        {
            // Denies delete, rotate and scale, still grants both surface options, and leaves
            // CanMove at its current value.
            CanDelete       = false;
            CanRotate       = false;
            CanScale        = false;
            CanFrontSurface = true;
            CanBackSurface  = true;
        }

        public void SetBasicOptionAllow()
        {
            CanDelete       = true;
            CanRotate       = true;
            CanScale        = true;
            CanMove         = true;
            CanFrontSurface = true;
            CanBackSurface  = true;
        }
    }
}
