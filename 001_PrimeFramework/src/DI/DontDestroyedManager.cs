/*
 * Subclasses move themselves in Awake under the root that survives scene loads.
 */
using UnityEngine;

namespace PrimeFramework.DI
{
    public class DontDestroyedManager : BaseManager
    {
        protected virtual void Awake()
        {
            gameObject.transform.parent = Container.GetRootObject(GetType()).transform;
        }
    }
}
