/*
 * Manager that, in Awake, moves itself under the scene root, so it is destroyed with the scene.
 */
using UnityEngine;

namespace PrimeFramework.DI
{
    public class DestroyedManager : BaseManager
    {
        protected virtual void Awake()
        {
            gameObject.transform.parent = Container.GetRootObject(GetType()).transform;
        }
    }
}
