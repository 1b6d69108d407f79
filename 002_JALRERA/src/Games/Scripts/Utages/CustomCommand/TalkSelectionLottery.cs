using System;
using Utage;
using UnityEngine;
using UnityEngine.Assertions;

namespace Games.Scripts.Utages.CustomCommand
{
    /// <summary>
    /// Draws a topic number that no recorded selection already uses and jumps to the label for it.
    /// </summary>
    public class TalkSelectionLottery : AdvCommand
    {
        public TalkSelectionLottery(StringGridRow row) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            string label = ParseCellOptional<string>(AdvColumnName.Arg1, string.Empty);
            int min = ParseCellOptional<int>(AdvColumnName.Arg2, 1);
            // With the defaults the draw covers 1 to 20 inclusive, and the jump goes to a label
            // such as "Talk_7" for Arg1 "Talk" and a draw of 7.
            int max = ParseCellOptional<int>(AdvColumnName.Arg3, 20);

            // Reseeds from the current millisecond, so only 1000 different seeds are possible and
            // two commands in the same millisecond give the same number. It reseeds once per
            // command, not per redraw, so a redraw does not repeat a taken number.
            UnityEngine.Random.InitState(DateTime.Now.Millisecond);
            int result = Lottery(engine, min, max);

            var jumpLabel = $"{label}_{result}";
            CurrentTread.JumpManager.RegistoreLabel(jumpLabel);
        }

        private int Lottery(AdvEngine engine, int min, int max)
        {
            // Range with int bounds excludes the upper bound, hence max+1 to make max reachable.
            int lottery = UnityEngine.Random.Range(min, max+1);
            
            // Only slots 1 to 3 are compared; slots not yet written read back as their default, so
            // numbers equal to that default are also rejected.
            int ts1 = engine.Param.GetParameterInt("TalkSelectionsTbl[Selection1].Index");
            int ts2 = engine.Param.GetParameterInt("TalkSelectionsTbl[Selection2].Index");
            int ts3 = engine.Param.GetParameterInt("TalkSelectionsTbl[Selection3].Index");

            // The drawn number is stored in "Rand" only when it is free, for TalkSelection to
            // record next.
            if (ts1 != lottery && ts2 != lottery && ts3 != lottery &&
                engine.Param.TrySetParameter("Rand", lottery))
            {
                return lottery;
            }
            else
            {
                // Redraws by recursion until a free number is found; if every number in the range
                // is taken this never ends and the stack grows on each attempt.
                return Lottery(engine, min, max);
            }
        }
    }
}
