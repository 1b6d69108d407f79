/*
 * Reads spirit item rows from the database save data and finds one by DiaID.
 */
using System.Collections.Generic;
using PrimeFramework.Semantic;
using UnityEngine;

namespace JALRERA.Games
{
    public static class SaveSpItemList
    {
        public static List<UserSpiritItemDataRow> SaveData()
        {
            return Database<Manager.Database>.Instance.SaveData.UserSpiritItemData;
        }

        public static UserSpiritItemDataRow FindSaveData(int diaID)
        {
            Debug.Log(diaID);
            // Returns the first match, or null if no row has that DiaID.
            return SaveData().Find((UserSpiritItemDataRow row) => row.DiaID == diaID);
        }
    }
}
