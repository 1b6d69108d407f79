/*
 * Finds reward rows in the database save data by integer or by RewardID enum, and derives timing
 * checks from each row's StartTime, a Unix timestamp in seconds held as text.
 */
using System;
using System.Collections.Generic;
using JALRERA.Utility;

namespace JALRERA.Games
{
    public static class Rewards
    {
        public static List<UserRewardDataRow> SaveData()
        {
            return PrimeFramework.Semantic.Database<Manager.Database>.Instance.SaveData.UserRewardData;
        }

        public static UserRewardDataRow FindSaveData(int rewardID)
        {
            // Because the row type is a struct, a miss returns a default row with RewardID 0,
            // which IsEmpty reports as empty.
            return SaveData().Find((UserRewardDataRow row) => row.RewardID == rewardID);
        }

        public static UserRewardDataRow FindSaveData(RewardID rewardID)
        {
            return FindSaveData((int)rewardID);
        }
    }
    
    [System.Serializable]
    public struct UserRewardDataRow
    {
        public int RewardID;
        public string StartTime;
        public int SettingType;
        public int SettingTime;

        public bool IsEmpty()
        {
            return this.RewardID == 0;
        }

        public double StartTimeToDouble()
        {
            double result;
            return double.TryParse(StartTime, out result) ? result : 0;
        }

        public string GetDateData(double timeStamp)
        {
            // The device's local time of the server's Unix timestamp (read back by ToDate and
            // compared with DateTime.Now).
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp).ToLocalTime().ToString();
        }

        public bool CanSpecialReward()
        {
            // SettingTime is in minutes: 90 gives an hour and a half.
            return (SettingTime / 60.0) <= RemainingTimeSpan().TotalHours;
        }

        public bool CheckGachaReward()
        {
            // Also true when StartTime lies ahead, because the span is then negative.
            return RemainingTimeSpan().TotalHours <= 1;
        }

        public TimeSpan RemainingTimeSpan()
        {
            // The span is positive once StartTime has passed and grows over time. An unparsable
            // StartTime counts from the 1970 epoch, which gives a span of decades.
            return DateTime.Now - GetDateData(StartTimeToDouble()).ToDate();
        }
    }
}
