/*
 * Holds a sorting order kept between 0 and 10 and writes it to every Renderer on a target object
 * and its children.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Actor.CommonOperator
{
    [Serializable]
    public class Actor2DOrder
    {
        public const int MinOrder = 0;
        public const int MaxOrder = 10;

        [SerializeField] private int _actorOrderInLayer;

        public int ActorOrderInLayer
        {
            get
            {
                return _actorOrderInLayer;
            }
            set
            {
                // Clamped, so 15 stores 10 and -3 stores 0.
                _actorOrderInLayer = Mathf.Clamp(value, MinOrder, MaxOrder);
            }
        }

        public void SetActorOrderInLayer(GameObject target)
        {
            // Includes the target's own renderer and, by default, skips inactive children.
            Renderer[] renderers = target.GetComponentsInChildren<Renderer>();

            if (renderers == null) return;

            foreach (var r in renderers)
                r.sortingOrder = _actorOrderInLayer;
        }
    }
}
