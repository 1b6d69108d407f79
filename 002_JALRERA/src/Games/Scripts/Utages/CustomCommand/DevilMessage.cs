/*
 * Shows a devil's line of dialogue: the character is displayed through DevilCharacter, then the
 * stock text command shows the message. Arguments are parsed at run time and resolved against
 * engine parameters. They are then copied into a fresh row for DevilCharacter, and the resolved
 * name is also written into this row's Arg1 before the text command runs.
 */
using System.Linq;
using JALRERA.Games;
using Utage;

namespace Games.Scripts.Utages.CustomCommand
{
    // 悪魔会話コマンド
    public class DevilMessage : AdvCommandText
    {
        private AdvSettingDataManager _dataManager;
        private DevilCharacter _cmdCharacter;

        public DevilMessage(StringGridRow row, AdvSettingDataManager dataManager) : base(row, dataManager)
        {
            _dataManager = dataManager;
        }

        public override void DoCommand(AdvEngine engine)
        {
            // An empty Arg1 falls back to the current character's Spell, or to an empty string
            // when there is no current character.
            var charaName = ParseCellOptional(AdvColumnName.Arg1, Characters.CurrentRow() != null ? Characters.CurrentRow().Spell : string.Empty);
            var emptyCode = ParseCellOptional(AdvColumnName.Arg3, "ON");
            var pose = ParseCellOptional(AdvColumnName.Arg4, "Pose_Sit1");
            var expression = ParseCellOptional(AdvColumnName.Arg5, "Idle1");
            var faceEffect = ParseCellOptional(AdvColumnName.Arg6, "Default");

            // An argument starting with "&" names an engine string parameter, so "&Pose" reads the
            // parameter "Pose". Every "&" in the value is removed, not just the first.
            if (pose.StartsWith("&")) pose = engine.Param.GetParameterString(pose.Replace("&", string.Empty));
            if (expression.StartsWith("&")) expression = engine.Param.GetParameterString(expression.Replace("&", string.Empty));
            if (faceEffect.StartsWith("&")) faceEffect = engine.Param.GetParameterString(faceEffect.Replace("&", string.Empty));

            // Arg2 stays empty in this row, so DevilCharacter uses its "DevilsTalk" sheet default.
            var cmdRow = new StringGridRow(RowData.Grid, RowData.RowIndex);
            var paramStrings = Enumerable.Repeat(string.Empty, RowData.Grid.ColumnIndexTbl.Count).ToList();
            paramStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg1.QuickToString())] = charaName;
            paramStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg3.QuickToString())] = emptyCode;
            paramStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg4.QuickToString())] = pose;
            paramStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg5.QuickToString())] = expression;
            paramStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg6.QuickToString())] = faceEffect;
            cmdRow.InitFromStringList(paramStrings);

            // Writing the resolved name into this row's own Arg1 lets base.DoCommand read it
            // there, and later runs parse the resolved name instead of the original cell.
            var rowStrings = RowData.Strings.ToList();
            rowStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg1.QuickToString())] = charaName;
            RowData.InitFromStringList(rowStrings);
            _cmdCharacter = new DevilCharacter(cmdRow, _dataManager);
            _cmdCharacter.DoCommand(engine);

            // Runs after the character command, so the character display is started before the
            // text.
            base.DoCommand(engine);
        }
    }
}
