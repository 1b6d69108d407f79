/*
 * Holds one character's saved progress and derives its state from master data found through
 * CharacterID. ScenarioLevel selects a ScenarioLevels row whose Point and Love thresholds gate
 * LevelUP, and LevelUP stops once ScenarioLevel reaches MaxChapter * 10 + 1. ReleasePremium lists
 * the IDs of unlocked premium stills, and FavorabilityData measures progress from the previous row
 * to the current one.
 */
using System.Collections.Generic;

namespace JALRERA.Games
{
    [System.Serializable]
    public class UserCharaDataRow
    {
        public int CharacterID;
        public int ScenarioLevel;
        public int Love;
        public int Point;
        public int AvatarParts1;
        public int AvatarParts2;
        public int AvatarParts3;
        public int AvatarParts4;
        public List<int> ReleasePremium;

        public bool IsEmpty()
        {
            return CharacterID == 0;
        }

        private CharactersRow MasterData()
        {
            return Characters.FindMaster(CharacterID);
        }

        public bool IsMountingAvatar(int itemID)
        {
            if (AvatarParts1 == itemID) return true;
            if (AvatarParts2 == itemID) return true;
            if (AvatarParts3 == itemID) return true;
            if (AvatarParts4 == itemID) return true;
            return false;
        }

        public Dictionary<string, int> AvatarData()
        {
            // Only the first three parts have named entries; AvatarParts4 has none.
            return new Dictionary<string, int>()
            {
                { "Dress",    AvatarParts1 },
                { "Necklace", AvatarParts2 },
                { "Wrist",    AvatarParts3 }
            };
        }

        public bool IsLevelMax()
        {
            // Example: with MaxChapter 5, any level of 51 or above is the maximum, so 50 is the
            // last level that can still level up.
            return MasterData().MaxChapter * 10 + 1 <= ScenarioLevel;
        }

        public ScenarioLevelsRow ScenarioLevelsRow()
        {
            // At the maximum, the lookup uses MaxChapter * 10 instead of ScenarioLevel (50 for
            // MaxChapter 5), so the last level's row is returned.
            return ScenarioLevels.Find(IsLevelMax() ? MasterData().MaxChapter * 10 : ScenarioLevel);
        }

        public int PremiumReleasedCount()
        {
            return ReleasePremium != null ? ReleasePremium.Count : 0;
        }

        public bool IsPremiumReleased(int stillId)
        {
            return ReleasePremium != null
                ? (0 <= ReleasePremium.FindIndex((int premiumID) => premiumID == stillId))
                : false;
        }

        public bool CanPremiumPurchase()
        {
            ScenarioLevelsRow scenario = ScenarioLevelsRow();
            // True when some premium still of this character is unreleased and unlocked. At max
            // level every chapter qualifies; otherwise only chapters before the current row's
            // chapter do, so chapter 3 allows stills from chapters 1 and 2.
            return 0 <= CharaStills.PremiumMasterRows(CharacterID)
                    .FindIndex((CharaStillsRow row) =>
                        !IsPremiumReleased(row.ID) && (IsLevelMax() || row.Chapter < scenario.Chapter));
        }

        public bool IsScenarioFirstChapter()
        {
            // True for 11, 21, 31 and so on. The value 1 fails because 1 / 10 is 0, and 12 fails
            // on the remainder.
            return (ScenarioLevel % 10 == 1) && !(1 > ScenarioLevel / 10);
        }

        public bool CanLevelUP()
        {
            if (IsLevelMax()) return false;
            return ScenarioLevelsRow().Point <= Point
                && !(ScenarioLevelsRow().Love > Love);
        }

        public void LevelUP()
        {
            if (IsLevelMax()) return;
            // The current row is read before the increment. Values below its thresholds are raised
            // and never lowered, so Point 80 against a threshold of 100 becomes 100.
            if (Point < ScenarioLevelsRow().Point) Point = ScenarioLevelsRow().Point;
            if (Love < ScenarioLevelsRow().Love) Love = ScenarioLevelsRow().Love;
            ScenarioLevel++;
        }

        public bool IsCurrentPremiumChapter()
        {
            ScenarioLevelsRow scenario = ScenarioLevelsRow();
            const int EP_PREMIUM = 10;
            // Ep 10 counts as premium only if a special still exists in that row's chapter.
            return (scenario.Ep == EP_PREMIUM)
                ? (CharaStills.MasterRows(CharacterID)
                    .FindIndex((CharaStillsRow row) => row.IsSpecial
                        && row.Chapter == scenario.Chapter) >= 0)
                : false;
        }
        
        public FavorabilityRate FavorabilityData()
        {
            var scenario = ScenarioLevelsRow();
            var prev = scenario.PrevRow();
            // Both gauges are relative to the previous row, or to 0 when there is none. Example:
            // prev Point 100, threshold 250 and Point 180 give Current 80 and Next 150.
            return new FavorabilityRate()
            {
                Money = new FavorabilityRate.Point()
                {
                    Current = Point - (prev != null ? prev.Point : 0),
                    Next    = scenario.Point - (prev != null ? prev.Point : 0)
                },
                Love = new FavorabilityRate.Point()
                {
                    Current = Love - (prev != null ? prev.Love : 0),
                    Next    = scenario.Love  - (prev != null ? prev.Love : 0)
                }
            };
        }

        public struct FavorabilityRate
        {
            public Point Money;
            public Point Love;
            public struct Point
            {
                public int Current;
                public int Next;
                public float Percentage()
                {
                    // This is float division, so Next 0 yields infinity or NaN instead of
                    // throwing.
                    return (float)Current / (float)Next;
                }
                public int Interval(int add)
                {
                    // Clamps an increment to what is left. With Current 80 and Next 150, add 100
                    // returns 70 and add 30 returns 30.
                    return Current + add < Next ? add : Next - Current;
                }
            }
        }
    }
}
