using System;
using System.Collections.Generic;

namespace JALRERA.Games
{
    /// <summary>
    /// A sales event's data (SalesEvents/getSalesEventApi). Only the rewards of a rank are read
    /// so far; the graph bars and users have no members yet.
    /// </summary>
    [Serializable]
    public class CharaGraphData
    {
        /// <summary>
        /// The rewards of one rank.
        /// </summary>
        [Serializable]
        public class RankData
        {
            public List<RankItemData> items = new List<RankItemData>();
        }

        /// <summary>
        /// One reward: category_id is a CharaGraphRewardRow.ItemCategory, value the amount,
        /// item_id and name the item.
        /// </summary>
        [Serializable]
        public class RankItemData
        {
            public int category_id;
            public int value;
            public int item_id;
            public string name;
        }

        /// <summary>
        /// One bar of the graph.
        /// </summary>
        [Serializable]
        public class GraphData
        {
        }

        /// <summary>
        /// One user of the event ranking.
        /// </summary>
        [Serializable]
        public class UserData
        {
        }
    }
}
