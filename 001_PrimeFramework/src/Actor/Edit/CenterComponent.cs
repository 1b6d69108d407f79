/*
 * Empty marker component that EditableActor requires on its game object.
 */
using UnityEngine;

namespace PrimeFramework.Actor.Edit
{
    public class CenterComponent : MonoBehaviour
    {
    }
}
