/*
 * Holds the result of one slot draw: the drawn pattern, the ID of the staging chosen for it, and
 * five staging lists for the start, each of the three reel stops and the all-stop. Lottery picks a
 * pattern row from SlotPatterns by grade and rate. SetPattern instead looks up the row whose Type
 * equals the pattern's enum name. Both then fill the staging fields in the same way. The
 * sound-code and side-lamp lookups depend only on Pattern. Being a struct, it is copied on
 * assignment, so it must be changed through the field that holds it.
 */
using System.Collections.Generic;
using System.Linq;
using JALRERA.Games;

namespace JALRERA.Slot
{
    /// <summary>
    /// スロットの抽選結果
    /// </summary>
    public struct LotterySystem
    {
        /// <summary>
        /// 抽選された絵柄
        /// </summary>
        public Pattern Pattern;
        /// <summary>
        /// 演出ID
        /// </summary>
        public string StagingID;
        /// <summary>
        /// 演出データ（開始・停止1～3・全停止）
        /// </summary>
        public List<List<string>> StagingsData;

        /// <summary>
        /// 全停止時の演出データ
        /// </summary>
        public List<string> AllStopStagingsData { get { return StagingsData.Last(); } }

        /// <summary>
        /// 絵柄に対応するサウンドコード
        /// </summary>
        public string PatternSoundCode()
        {
            // Empty maps to the player-damage sound. A pattern with no case here, such as
            // Gatyacoin_XL, gets string.Empty.
            switch (Pattern)
            {
                case Pattern.Empty:     return "Slot_PlayerDamage";
                case Pattern.Sword:     return "Slot_Sword";
                case Pattern.Wand:      return "Slot_Wand";
                case Pattern.Grimoire:  return "Slot_Grimore";
                case Pattern.Stone:     return "Slot_Stone";
                case Pattern.Medal:     return "Slot_Medal";
                case Pattern.SoulStone: return "Slot_SoulStone";
                case Pattern.Summons:   return "Slot_Summons";
                case Pattern.Magic:     return "Slot_Magic";
            }
            return string.Empty;
        }

        /// <summary>
        /// 絵柄に対応するサイドランプの色
        /// </summary>
        public string PatternSideLampCode()
        {
            // The four basic patterns each get one colour, and Medal, Magic, Summons and SoulStone
            // share Rainbow. Empty and any pattern without a case fall back to Default.
            switch (Pattern)
            {
                case Pattern.Stone:     return "Blue";
                case Pattern.Wand:      return "Yellow";
                case Pattern.Sword:     return "Green";
                case Pattern.Grimoire:  return "Red";
                case Pattern.Medal:
                case Pattern.Magic:
                case Pattern.Summons:
                case Pattern.SoulStone:
                    return "Rainbow";
            }
            return "Default";
        }

        /// <summary>
        /// 抽選
        /// </summary>
        /// <param name="grade">グレード</param>
        /// <param name="rate">レート</param>
        public void Lottery(Grade grade, Rate rate)
        {
            // The pattern and the staging both come from this one row, so the staging always
            // belongs to the drawn pattern.
            var patternRow = SlotPatterns.LotteryGet(grade, rate);
            Pattern = patternRow.EnumPattern();
            var stagingRow = patternRow.GetStaings();
            StagingID = stagingRow.ID;
            // The order is fixed: index 0 is the start, 1 to 3 are the stops in press order, and 4
            // is the all-stop. AllStopStagingsData reads the last entry, so this order must be
            // kept.
            StagingsData = new List<List<string>>
            {
                stagingRow.Start,
                stagingRow.Stop1,
                stagingRow.Stop2,
                stagingRow.Stop3,
                stagingRow.AllStop
            };
        }

        /// <summary>
        /// 絵柄を指定して設定する
        /// </summary>
        /// <param name="pattern">絵柄</param>
        public void SetPattern(Pattern pattern)
        {
            Pattern = pattern;
            // Rows are matched on Type against the enum name in "G" format, so Pattern.Sword
            // matches a row whose Type is "Sword". Find takes the first match.
            var stagingRow = SlotPatterns.Rows().Find(row => row.Type == pattern.ToString("G")).GetStaings();
            StagingID = stagingRow.ID;
            StagingsData = new List<List<string>>
            {
                stagingRow.Start,
                stagingRow.Stop1,
                stagingRow.Stop2,
                stagingRow.Stop3,
                stagingRow.AllStop
            };
        }

        public override string ToString()
        {
            // Before any Lottery or SetPattern call, StagingID is unset, so a default value prints
            // nothing.
            if (string.IsNullOrEmpty(StagingID))
                return string.Empty;

            return $"[LotteryData]--------------------------------------\n抽選役：[Pattern\t: {Pattern:G}]\t演出 ：[{StagingID}]\n";
        }
    }
}
