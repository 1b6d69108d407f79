/*
 * Loads every Sprite at a Resources path and picks one from such an array by name, by index or at
 * random.
 */
using System;
using UnityEngine;

namespace PrimeFramework.Utilities.Texture
{
    public class MultipleSpriter
    {
        public Sprite[] GetSprite(string resourceFileName)
        {
            return Resources.LoadAll<Sprite>(resourceFileName);
        }

        public Sprite EqualSprite(Sprite[] sprites, string spriteName)
        {
            // Returns the first sprite whose name matches exactly, or null when none does.
            return Array.Find(sprites, sprite => sprite.name.Equals(spriteName));
        }

        public Sprite AtIndex(Sprite[] sprites, int index)
        {
            return sprites[index];
        }

        public Sprite RandomSprite(Sprite[] sprites)
        {
            if (sprites == null)
            {
                return null;
            }

            // The integer Random.Range excludes the upper bound, so the index stays within the
            // array; an empty array still throws on the indexing.
            var index = UnityEngine.Random.Range(0, sprites.Length);
            return sprites[index];
        }
    }
}
