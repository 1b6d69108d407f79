/*
 * One spirit item row, keyed by DiaID; a DiaID of 0 counts as empty.
 */
using System;
using LitJson;
using JALRERA.Manager;
using JALRERA.Utility;
using PrimeFramework.Semantic;

namespace JALRERA.Games
{
    [Serializable]
    public class UserSpiritItemDataRow
    {
        public int DiaID;

        public bool IsEmpty()
        {
            return DiaID == 0;
        }
    }
}
