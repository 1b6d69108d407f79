/*
 * One present box entry, either parsed from JSON or built locally through the three-argument
 * constructor.
 */
using System;
using LitJson;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games
{
    [Serializable]
    public class UserPresentBoxRow
    {
        public int ID;
        public int ItemID;
        public int ItemCategory;
        public int Value;
        public string EndTime;

        /// <summary>
        /// Leaves ID at 0, so a row built this way counts as empty until it is filled.
        /// </summary>
        public UserPresentBoxRow() { }

        /// <summary>
        ///  チュートリアル報酬用一時データ
        /// </summary>
        /// <param name="itemsId">調達するアイテムのID</param>
        /// <param name="itemCategory">調達するアイテムのカテゴリID</param>
        /// <param name="itemValue">調達するアイテムの値</param>
        public UserPresentBoxRow(int itemsId, int itemCategory, int itemValue)
        {
            // The fixed ID of 1 keeps IsEmpty false for this locally built row.
            ID = 1;
            this.ItemID = itemsId;
            ItemCategory = itemCategory;
            Value = itemValue;
            EndTime = null;
        }

        public bool IsEmpty()
        {
            return ID == 0;
        }

        public double EndTimeToDouble()
        {
            double result;
            // A null EndTime, which the constructor sets, or non-numeric text gives 0.
            return double.TryParse(EndTime, out result) ? result : 0;
        }
    }
}
