/*
 * Abstract module base that the binder can find and create under managers.
 */
using UnityEngine;

namespace PrimeFramework.Event
{
    public abstract class DependentModule : MonoBehaviour, IDependentModule, IModular
    {
        public string Note { get; set; }
    }
}
