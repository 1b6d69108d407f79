/*
 * Holds a plain prefab key and category pair for each actor. It can be copied through the copy
 * constructor or Clone, and both take just these two fields.
 */
using System;

namespace PrimeFramework.Actor.CommonOperator
{
    [Serializable]
    public sealed class ActorCommonInformation : ICloneable
    {
        public ActorCommonInformation()
        {
        }

        public ActorCommonInformation(string key, string category)
        {
            PrefabKey = key;
            Category  = category;
        }

        public ActorCommonInformation(ActorCommonInformation actorCommonInformation)
        {
            PrefabKey = actorCommonInformation.PrefabKey;
            Category  = actorCommonInformation.Category;
        }

        public string PrefabKey;
        /// <summary>
        /// The "Default" initializer runs before every constructor body, so it survives only the
        /// parameterless constructor; the other two overwrite it, even with null.
        /// </summary>
        public string Category = "Default";
        
        public object Clone()
        {
            return new ActorCommonInformation(PrefabKey, Category);
        }
    }
}
