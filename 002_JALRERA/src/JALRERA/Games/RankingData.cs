using System;
using System.Collections.Generic;
using System.Globalization;
using _SQ.Scripts.Api;

namespace JALRERA.Games
{
    /// <summary>
    /// One page of a character's customer ranking (apis/getRanking); the field names are the JSON
    /// keys. A page is a period: 1 is the current day, week or month, 2 the one before, and so on.
    /// prev and next are the pages of the older and newer periods (0 = none).
    /// </summary>
    [Serializable]
    public class RankingData
    {
        public int prev;
        public int next;
        public List<UserData> ranks = new List<UserData>();
        public UserData user_rank;

        /// <summary>
        /// Label of the button to the older period.
        /// </summary>
        public string PrevTitle(ApiParam.CustomerRankingType type)
        {
            switch (type)
            {
                case ApiParam.CustomerRankingType.Daily: return "前日";
                case ApiParam.CustomerRankingType.Weekly: return "前週";
                case ApiParam.CustomerRankingType.Monthly: return "前月";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Label of the button to the newer period.
        /// </summary>
        public string NextTitle(ApiParam.CustomerRankingType type)
        {
            switch (type)
            {
                case ApiParam.CustomerRankingType.Daily: return "翌日";
                case ApiParam.CustomerRankingType.Weekly: return "翌週";
                case ApiParam.CustomerRankingType.Monthly: return "翌月";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The period that the page shows, counted back from today: a day ("2024/05/17"), a week
        /// from Monday to Sunday ("05/13～05/19") or a month ("2024年5月").
        /// </summary>
        public string DateTitle(ApiParam.CustomerRankingType type, int page)
        {
            var back = page > 1 ? page - 1 : 0;
            var today = DateTime.Today;
            switch (type)
            {
                case ApiParam.CustomerRankingType.Daily:
                    return today.AddDays(-back).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                case ApiParam.CustomerRankingType.Weekly:
                    var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7) - 7 * back);
                    return monday.ToString("MM/dd", CultureInfo.InvariantCulture) + "～"
                        + monday.AddDays(6).ToString("MM/dd", CultureInfo.InvariantCulture);
                case ApiParam.CustomerRankingType.Monthly:
                    var month = new DateTime(today.Year, today.Month, 1).AddMonths(-back);
                    return string.Format("{0}年{1}月", month.Year, month.Month);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// One ranked user; rank -1 means out of the ranking. money is the amount spent.
        /// </summary>
        [Serializable]
        public class UserData
        {
            public int rank;
            public string name;
            public long money;
        }
    }
}
