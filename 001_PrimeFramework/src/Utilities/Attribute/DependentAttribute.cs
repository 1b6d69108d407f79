/*
 * Class-level attribute that records a list of types. With no arguments, params gives an empty
 * array.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Utilities.Attribute
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DependentAttribute : PropertyAttribute
    {
        public DependentAttribute(params Type[] type)
        {
            DependentTypes = type;
        }

        public Type[] DependentTypes { get; private set; }
    }
}
