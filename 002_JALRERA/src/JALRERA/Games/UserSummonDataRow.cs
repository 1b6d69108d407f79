/*
 * Describes one summon's level, dispatch area, and start and end times, and derives its dispatch
 * state and a per-level bonus rate from master data.
 */
using System;
using JALRERA.Manager;

namespace JALRERA.Games
{
    [Serializable]
    public class UserSummonDataRow
    {
        public int SummonID;
        public int Level;
        public int AreaID;
        public string StartDays;
        public string EndDays;

        public bool isEmpty()
        {
            return SummonID == 0;
        }

        public bool IsLevelMax()
        {
            return Level == 10;
        }

        public bool IsDispatched()
        {
            return 0 < AreaID;
        }

        public DateTime StartDateTime()
        {
            // StartDays holds seconds since the Unix epoch as text, which becomes a UTC time.
            // int.Parse throws on null or non-numeric values, and EndDateTime works the same way.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(int.Parse(StartDays));
        }

        public DateTime EndDateTime()
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(int.Parse(EndDays));
        }

        public bool IsWorkFinished()
        {
            // An undispatched summon is never finished, and its DispatchData is not consulted.
            return IsDispatched() && DispatchData().IsFinished();
        }

        public SummonDispatchData DispatchData()
        {
            return new SummonDispatchData() { AreaId = AreaID, SummonId = SummonID };
        }

        public double BonusRate()
        {
            SummonCharaLevel summonCharaLevelsRow = SummonCharaLevels.Find(SummonID);
            // Levels 1 to 10 pick the matching column, so Level 3 returns Level_3; any other level
            // gives 0.0.
            switch (Level)
            {
                case 1: return summonCharaLevelsRow.Level_1;
                case 2: return summonCharaLevelsRow.Level_2;
                case 3: return summonCharaLevelsRow.Level_3;
                case 4: return summonCharaLevelsRow.Level_4;
                case 5: return summonCharaLevelsRow.Level_5;
                case 6: return summonCharaLevelsRow.Level_6;
                case 7: return summonCharaLevelsRow.Level_7;
                case 8: return summonCharaLevelsRow.Level_8;
                case 9: return summonCharaLevelsRow.Level_9;
                case 10: return summonCharaLevelsRow.Level_10;
                default: return 0.0;
            }
        }
    }
}
