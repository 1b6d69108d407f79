/*
 * Gives each actor component an identifier and a prefab key and category pair, both serialized so
 * they are saved with the scene or prefab.
 */
using System;
using PrimeFramework.Actor.CommonOperator;
using PrimeFramework.Utilities.Attribute;
using UnityEngine;

namespace PrimeFramework.Actor
{
    [Serializable]
    public abstract class ActorBase : MonoBehaviour
    {
        [ReadOnlyField] [SerializeField] private string _generationId;

        [SerializeField] private ActorCommonInformation _actorCommonInformation = new ActorCommonInformation();

        public string GenerationId
        {
            get
            {
                // The ID is made on first read when the field is null or empty and then stored, so
                // later reads return the same 32-character GUID text with its four dashes removed;
                // assigning an empty value makes the next read generate a new one.
                return string.IsNullOrEmpty(_generationId) ? _generationId = GenerateGuid() : _generationId;
            }
            set
            {
                _generationId = value;
            }
        }

        public ActorCommonInformation ActorCommonInformation
        {
            get
            {
                return _actorCommonInformation;
            }
            set
            {
                _actorCommonInformation = value;
            }
        }

        private static string GenerateGuid()
        {
            return Guid.NewGuid().ToString().Replace("-", string.Empty);
        }
    }
}
