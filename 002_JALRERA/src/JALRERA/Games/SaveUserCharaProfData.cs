/*
 * Defines a profile row, which counts as empty when its ID is 0, and an API response type whose
 * static helpers read and search the profile rows in the database save data.
 */
using System.Collections.Generic;
using LitJson;
using JALRERA.Utility;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using _SQ.Scripts.Api;
using System;
using UniRx;


namespace JALRERA.Games
{
    [System.Serializable]
    public class SaveProfileData
    {
        public int CharaProfileID;
        
        public bool IsEmpty()
        {
            return CharaProfileID == 0;
        }
    }

    [System.Serializable]
    public class SaveUserCharaProfData : ApiResponse
    {
        public List<SaveProfileData> SaveProfileData;

        public static List<SaveProfileData> Rows()
        {
            return Database.Instance.SaveData.UserCharaProfData;
        }
        
        public static SaveProfileData GetRow(int charaProfileID)
        {
            // Returns the first row with that ID, or null when none matches.
            return Rows().Find(row => row.CharaProfileID == charaProfileID);
        }
    }
}
