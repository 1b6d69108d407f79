/*
 * Registers one talk choice per command row. It reads up to eight cells, falling back to defaults
 * for empty ones, and writes them into TalkSelectionsTbl[SelectionN], where N is the current
 * TalkSelectionsCounter. Index comes from the Rand parameter, which TalkSelectionLottery sets to a
 * number not already held in Selection1 to Selection3. After writing, the counter advances and the
 * next label is queued: the finish label once the counter exceeds 3, otherwise the talk label
 * again.
 */
using Utage;

namespace Games.Scripts.Utages.CustomCommand
{
    /// <summary>
    /// 会話選択肢情報の登録処理
    /// </summary>
    public class TalkSelection : AdvCommand
    {
        public TalkSelection(StringGridRow row) : base(row)
        {
        }

        /// <summary>
        /// コマンドを実行
        /// </summary>
        /// <param name="engine">実行中のAdvエンジン</param>
        public override void DoCommand(AdvEngine engine)
        {
            string title        = ParseCellOptional<string>(AdvColumnName.Arg1, string.Empty);
            string question     = ParseCellOptional<string>(AdvColumnName.Arg2, string.Empty);
            int    point        = ParseCellOptional<int>(AdvColumnName.Arg3, 0);
            // Empty cells fall back to Pose_Sit1, Idle1 and Default for motion, expression and
            // effect.
            string motion       = ParseCellOptional<string>(AdvColumnName.Arg4, "Pose_Sit1");
            string expression   = ParseCellOptional<string>(AdvColumnName.Arg5, "Idle1");
            string effect       = ParseCellOptional<string>(AdvColumnName.Arg6, "Default");
            string answer       = ParseCellOptional<string>(AdvColumnName.Text, string.Empty);
            string pageCtrl     = ParseCellOptional<string>(AdvColumnName.PageCtrl, string.Empty);

            int index = engine.Param.GetParameterInt("Rand");
            int counter = engine.Param.GetParameterInt("TalkSelectionsCounter");

            // One table entry per counter value; for example, counter 2 writes to
            // TalkSelectionsTbl[Selection2].
            string format = $"TalkSelectionsTbl[Selection{counter}]";
            if (answer.Contains("<param=PlayerName>"))
            {
                // Only the PlayerName tag is replaced, with every occurrence swapped for the
                // current PlayerName parameter.
                answer = answer.Replace("<param=PlayerName>",
                    engine.Param.GetParameterString("PlayerName"));
            }
            
            engine.Param.SetParameterInt(string.Format("{0}.Index", format), index);
            engine.Param.SetParameterString(string.Format("{0}.Title", format), title);
            engine.Param.SetParameterString(string.Format("{0}.Question", format), question);
            engine.Param.SetParameterInt(string.Format("{0}.Point", format), point);
            engine.Param.SetParameterString(string.Format("{0}.Motion", format), motion);
            engine.Param.SetParameterString(string.Format("{0}.Expression", format), expression);
            engine.Param.SetParameterString(string.Format("{0}.Effect", format), effect);
            engine.Param.SetParameterString(string.Format("{0}.Answer", format), answer);
            // The PageCtrl cell is stored under the ReturnProfileID key.
            engine.Param.SetParameterString(string.Format("{0}.ReturnProfileID", format), pageCtrl);

            counter++;
            engine.Param.SetParameterInt("TalkSelectionsCounter", counter);

            // With counter 3 on entry, this row fills Selection3, the counter becomes 4 and the
            // finish label is queued; with 2 on entry, the counter becomes 3 and the Talkings
            // label is queued again.
            if (3 < counter)
            {
                // Both labels end with the DevilName parameter, so the scenario needs a matching
                // pair of labels for each devil name.
                var talkSelectFinishLabel = $"TalkSelectFinish_{engine.Param.GetParameterString("DevilName")}";
                CurrentTread.JumpManager.RegistoreLabel(talkSelectFinishLabel);
            }
            else
            {
                var talkSelectLabel = $"Talkings_{engine.Param.GetParameterString("DevilName")}";
                CurrentTread.JumpManager.RegistoreLabel(talkSelectLabel);
            }
        }
    }
}
