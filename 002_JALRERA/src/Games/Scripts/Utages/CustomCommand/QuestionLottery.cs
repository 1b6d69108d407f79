/*
 * Picks a random numbered label and registers it as the jump target. Arg1 is the label prefix and
 * Arg2 to Arg3 the inclusive number range, 1 to 15 by default, so prefix "Q" may register "Q_7".
 */
using Games.Scripts.Utages;
using UnityEngine;
using Utage;

namespace Games.Scripts.Utages.CustomCommand
{
    // ジャンプ先のラベルを乱数で一つ選んで登録する
    public class QuestionLottery : AdvCommand
    {
        /// <summary>
        /// Static, so the no-repeat rule spans every QuestionLottery instance, not one command row.
        /// </summary>
        private static int _previousId = 0;

        public QuestionLottery(StringGridRow row) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            // CSVから引数を取り出す
            var labelName = ParseCellOptional(AdvColumnName.Arg1, string.Empty);
            var min = ParseCellOptional(AdvColumnName.Arg2, 1);
            var max = ParseCellOptional(AdvColumnName.Arg3, 15);

            // min～maxの中から乱数を出力
            var chosen = Lottery(min, max);

            // ジャンプ先をラベル指定
            var chosenLabel = $"{labelName}_{chosen}";

            Debug.Log(chosenLabel);

            // ラベルを登録
            CurrentTread.JumpManager.RegistoreLabel(chosenLabel);
        }

        private int Lottery(int min, int max)
        {
            // Random.Range with int bounds excludes the upper bound, so max + 1 makes max itself
            // possible. When the range has more than one value, a draw equal to the previous
            // result is redrawn by recursion, so two runs in a row never give the same number.
            var id = UnityEngine.Random.Range(min, max + 1);

            // 前がidに該当していたら再計算
            if (_previousId == id && min < max) return Lottery(min, max);

            // 記録しとく
            _previousId = id;

            return id;
        }
    }
}
