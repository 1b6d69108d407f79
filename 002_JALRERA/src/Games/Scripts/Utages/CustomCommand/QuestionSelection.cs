/*
 * Builds a two-choice question in one command: a devil message, two selection choices and the
 * selection end. The child commands are built once in the constructor from rows filled with only
 * the columns each needs. DoCommand runs them in order: message, choice A, choice B, and then the
 * selection end.
 */
using System.Linq;
using Utage;

namespace Games.Scripts.Utages.CustomCommand
{
    public class QuestionSelection : AdvCommand
    {
        private AdvCommandSelection _cmdSelectionA;
        private AdvCommandSelection _cmdSelectionB;
        private AdvCommandSelectionEnd _cmdSelectionEnd;
        private DevilMessage _devilMessage;

        public QuestionSelection(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
            // 引数の取得
            var textA = ParseCellOptional(AdvColumnName.Arg1, string.Empty);
            var textB = ParseCellOptional(AdvColumnName.Arg2, string.Empty);
            // Arg3 is the jump-label stem, so "Q3" makes the choices jump to "*Q3_A" and "*Q3_B".
            var labelName = ParseCellOptional(AdvColumnName.Arg3, string.Empty);

            // The Text column becomes the devil's line in the message row built below.
            var devilTextSet = ParseCellOptional(AdvColumnName.Text, string.Empty);

            // CommandSelectionの生成
            var cmdRowA = new StringGridRow(RowData.Grid, RowData.RowIndex);
            // Each choice row is blank except Command "Selection", the jump label in Arg1 and the
            // choice text in Text, the layout of a scripted Selection row.
            var paramStringsA = Enumerable.Repeat(string.Empty, RowData.Grid.ColumnIndexTbl.Count).ToList();
            paramStringsA[RowData.Grid.GetColumnIndex(AdvColumnName.Command.QuickToString())] = "Selection";
            paramStringsA[RowData.Grid.GetColumnIndex(AdvColumnName.Arg1.QuickToString())] = $"*{labelName}_A";
            paramStringsA[RowData.Grid.GetColumnIndex(AdvColumnName.Text.QuickToString())] = textA;
            cmdRowA.InitFromStringList(paramStringsA);

            var cmdRowB = new StringGridRow(RowData.Grid, RowData.RowIndex);
            var paramStringsB = Enumerable.Repeat(string.Empty, RowData.Grid.ColumnIndexTbl.Count).ToList();
            paramStringsB[RowData.Grid.GetColumnIndex(AdvColumnName.Command.QuickToString())] = "Selection";
            paramStringsB[RowData.Grid.GetColumnIndex(AdvColumnName.Arg1.QuickToString())] = $"*{labelName}_B";
            paramStringsB[RowData.Grid.GetColumnIndex(AdvColumnName.Text.QuickToString())] = textB;
            cmdRowB.InitFromStringList(paramStringsB);

            _cmdSelectionA = new AdvCommandSelection(cmdRowA, dataManager);
            _cmdSelectionB = new AdvCommandSelection(cmdRowB, dataManager);

            // CommandSelectionEndの生成
            _cmdSelectionEnd = new AdvCommandSelectionEnd(RowData, dataManager);

            // 本票文生成
            var cmdRow = new StringGridRow(RowData.Grid, RowData.RowIndex);
            // Arg1 and Arg3 stay empty here for DevilMessage to parse with its own defaults at run
            // time, while pose, expression and face effect are fixed to the standard set.
            var paramCharacterStrings = Enumerable.Repeat(string.Empty, RowData.Grid.ColumnIndexTbl.Count).ToList();
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Command.QuickToString())] = "DevilMessage";
            // Passed as-is to DevilMessage, which uses "Pose_Sit1" as the pose trigger name.
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg4.QuickToString())] = "Pose_Sit1";
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg5.QuickToString())] = "Idle1";
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg6.QuickToString())] = "Default";
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Text.QuickToString())] = devilTextSet;
            cmdRow.InitFromStringList(paramCharacterStrings);
            _devilMessage = new DevilMessage(cmdRow, dataManager);
        }

        /// <summary>
        /// Both choices are registered before the selection end command, which shows the choices
        /// registered before it.
        /// </summary>
        public override void DoCommand(AdvEngine engine)
        {
            // メッセージ
            _devilMessage.DoCommand(engine);

            // Aの準備
            _cmdSelectionA.DoCommand(engine);
            // Bの準備
            _cmdSelectionB.DoCommand(engine);

            // 選択コマンド表示
            _cmdSelectionEnd.DoCommand(engine);
        }
    }
}
