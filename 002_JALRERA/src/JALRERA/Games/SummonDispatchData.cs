using System;

namespace JALRERA.Games
{
    /// <summary>
    /// A summon and the area it works in (AreaId 0 = not dispatched). The public fields are the
    /// JSON keys of the "Dispatch" form field; the methods read the masters and the user's data.
    /// </summary>
    [Serializable]
    public class SummonDispatchData
    {
        public int AreaId;
        public int SummonId;

        public bool IsEmpty()
        {
            return !(0 < AreaId);
        }

        public AreaRow AreaRow()
        {
            return Areas.FindMaster(AreaId);
        }

        /// <summary>
        /// Null when the area is not released.
        /// </summary>
        public UserAreaDataRow AreaData()
        {
            return Areas.GetSaveData(AreaId);
        }

        public SummonCharactersRow SummonRow()
        {
            return SummonCharacters.FindMaster(SummonId);
        }

        /// <summary>
        /// Null when the user has no such summon.
        /// </summary>
        public UserSummonDataRow SummonData()
        {
            return SummonCharacters.FindSaveData(SummonId);
        }

        /// <summary>
        /// True once the summon's work in this area has reached its end time. Without an end time,
        /// or when the summon works elsewhere, there is no work here to finish.
        /// </summary>
        public bool IsFinished()
        {
            var end = EndDateTime();
            return end.HasValue && end.Value <= DateTime.UtcNow;
        }

        /// <summary>
        /// Minutes of work left, rounded up (59 s left gives 1); 0 when finished or without an end
        /// time.
        /// </summary>
        public int TimeLimit()
        {
            var end = EndDateTime();
            if (!end.HasValue) return 0;
            var minutes = Math.Ceiling((end.Value - DateTime.UtcNow).TotalMinutes);
            return minutes > 0 ? (int)minutes : 0;
        }

        /// <summary>
        /// True when the summon's type is the area's type, which earns the level bonus.
        /// </summary>
        public bool IsTypeMatch()
        {
            var summonRow = SummonRow();
            var areaRow = AreaRow();
            if (summonRow == null || areaRow == null) return false;
            var type = summonRow.GetSummonType();
            return type != null && type.Name == areaRow.Type;
        }

        /// <summary>
        /// The money the work pays: the area's money, plus money × the summon's bonus rate
        /// (truncated) when the types match. Money 150 at a rate of 0.15 gives 172.
        /// </summary>
        public int BonusReward()
        {
            var money = AreaRow().Money;
            if (!IsTypeMatch()) return money;
            var summonData = SummonData();
            var rate = summonData != null ? summonData.BonusRate() : 0.0;
            return rate > 0 ? money + (int)(money * rate) : money;
        }

        /// <summary>
        /// TimeSmooth items needed to finish the work now: one per started hour left, at least one.
        /// (The Items master's Value is the count a purchase gives, as the item list shows it.)
        /// </summary>
        public int NeedItemCount()
        {
            var count = (TimeLimit() + 59) / 60;
            return count > 1 ? count : 1;
        }

        private DateTime? EndDateTime()
        {
            if (IsEmpty()) return null;
            var summonData = SummonData();
            int seconds;
            if (summonData == null || summonData.AreaID != AreaId
                || !int.TryParse(summonData.EndDays, out seconds)) return null;
            return summonData.EndDateTime();
        }
    }
}
