/*
 * Common base for every manager type the binder finds, creates or deletes.
 */
using PrimeFramework.Event;
using UnityEngine;

namespace PrimeFramework.DI
{
    public abstract class BaseManager : MonoBehaviour
    {
        public string Note { get; set; }
    }
}
