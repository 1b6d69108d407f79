/*
 * Abstract module base usable with both Bind and ReportAnEvent.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Event
{
    [Serializable]
    public abstract class IndependentModule : MonoBehaviour, IIndependentModule, IModular
    {
        public string Note { get; set; }
    }
}
