using System;
using System.Collections.Generic;

namespace JALRERA.Games
{
    /// <summary>
    /// One page of the dia history (apis/getDiaHistory); the field names are the JSON keys.
    /// </summary>
    [Serializable]
    public class DiaHistoryData
    {
        public List<HistoryData> diaHistories = new List<HistoryData>();
        public int pageCount;

        /// <summary>
        /// One dia movement. contents is a format whose {0} takes the name of the item, area or
        /// character that the entry names (id 0 = none); toll and free are the paid and free dia.
        /// </summary>
        [Serializable]
        public class HistoryData
        {
            public string title;
            public string days;
            public string create_time;
            public string contents;
            public int item_id;
            public int area_id;
            public int character_id;
            public int toll;
            public int free;

            public bool IsItemEmpty()
            {
                return item_id == 0;
            }

            public bool IsAreaEmpty()
            {
                return area_id == 0;
            }

            public bool IsCharaEmpty()
            {
                return character_id == 0;
            }
        }
    }
}
