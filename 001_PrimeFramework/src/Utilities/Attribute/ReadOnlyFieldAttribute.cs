/*
 * Marker PropertyAttribute with no members or logic of its own.
 */
using UnityEngine;
namespace PrimeFramework.Utilities.Attribute
{
    public class ReadOnlyFieldAttribute : PropertyAttribute { }
}
