using System;
using System.Collections.Generic;

namespace JALRERA.Games
{
    /// <summary>
    /// A sales event's data (SalesEvents/getSalesEventApi): its title, description, the day the
    /// rewards are sent, the rewards of each rank (1st, 2nd, 3rd, then 4th to 6th), each
    /// character's sales (most first) and the player's own sales for each character.
    /// </summary>
    [Serializable]
    public class CharaGraphData
    {
        public string title;
        public string description;
        public string distribution_day;
        public List<RankData> ranks = new List<RankData>();
        public List<GraphData> graphs = new List<GraphData>();
        public List<UserData> users = new List<UserData>();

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
        /// One bar of the graph: a character's sales from every player.
        /// </summary>
        [Serializable]
        public class GraphData
        {
            public int character_id;
            public long total;
        }

        /// <summary>
        /// The player's own sales for one character.
        /// </summary>
        [Serializable]
        public class UserData
        {
            public int character_id;
            public long value;
        }
    }
}
