/*
 * One owned item stack, whose count can be checked and spent locally.
 */
using System;
using LitJson;
using JALRERA.Manager;
using JALRERA.Utility;
using PrimeFramework.Semantic;

namespace JALRERA.Games
{
    [Serializable]
    public class UserItemDataRow
    {
        public int ItemID;
        public int Count;
        public int CategoryID;

        public bool IsEmpty()
        {
            return this.ItemID == 0;
        }

        public bool CanUse(int useCount = 1)
        {
            return useCount <= Count;
        }

        public void PreUse(int useCount = 1)
        {
            // If the stock is too low, Count is left untouched. With a count of 3, PreUse(2)
            // leaves 1, but PreUse(5) changes nothing.
            if (CanUse(useCount))
            {
                Count -= useCount;
            }
        }
    }
}
