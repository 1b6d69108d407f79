/*
 * Shows a little devil's standing picture and dialogue, choosing which little devil from the
 * DevilName parameter. Each of four devils maps to a layout name and to its own override text
 * column. The layout name gets a "_Home" suffix except on the "PrologueToTutorial" label. A fresh
 * row carries the layout name, texts and window type to Utage's stock character command, and then
 * the stock text command runs.
 */
using System.Linq;
using Utage;

namespace Games.Scripts.Utages.CustomCommand
{
    // 小悪魔会話コマンド
    public class LittleDevilMessagesTutorial : AdvCommandText
    {
        // Utageの使用
        private readonly AdvSettingDataManager _dataManager;

        public LittleDevilMessagesTutorial(StringGridRow row, AdvSettingDataManager dataManager) : base(row, dataManager)
        {
            _dataManager = dataManager;
        }

        public override void DoCommand(AdvEngine engine)
        {
            // 起動中の悪魔キャラ毎に立ち絵と会話文を呼び分ける処理
            // 立ち絵
            string charaName = string.Empty;

            // 足元小悪魔
            string smDefaultText = ParseCellOptional(AdvColumnName.Arg5, string.Empty);

            // 足元小悪魔（悪魔ごとの変更優先）
            string smChangeText = ParseCellOptional(AdvColumnName.Text, string.Empty);

            // 悪魔の名前
            var devilName = engine.Param.GetParameterString("DevilName");
            // This prologue check picks both the layout name suffix and the message window type
            // below.
            var isPrologue = engine.Page.ScenarioLabel == "PrologueToTutorial";

            // 小悪魔の配置名を代入
            switch (devilName)
            {
                case "Lucifer":
                    charaName = isPrologue ? "Tafe" : "Tafe_Home";
                    var smTafeText = ParseCellOptional(AdvColumnName.Arg1, string.Empty);
                    if (!string.IsNullOrEmpty(smTafeText)) smChangeText = smTafeText;
                    break;
                // Example: DevilName "Nayuta" outside the prologue gives "Lapis_Home", and a
                // non-empty Arg2 replaces the Text column's line.
                case "Nayuta":
                    charaName = isPrologue ? "Lapis" : "Lapis_Home";
                    var smLapisText = ParseCellOptional(AdvColumnName.Arg2, string.Empty);
                    if (!string.IsNullOrEmpty(smLapisText)) smChangeText = smLapisText;
                    break;
                case "Raiga":
                    charaName = isPrologue ? "Rutile" : "Rutile_Home";
                    var smRutileText = ParseCellOptional(AdvColumnName.Arg3, string.Empty);
                    if (!string.IsNullOrEmpty(smRutileText)) smChangeText = smRutileText;
                    break;
                case "Rave":
                    charaName = isPrologue ? "Rose" : "Rose_Home";
                    var smRoseText = ParseCellOptional(AdvColumnName.Arg4, string.Empty);
                    if (!string.IsNullOrEmpty(smRoseText)) smChangeText = smRoseText;
                    break;
            }

            // 配置小悪魔立ち絵表示処理
            var cmdRow = new StringGridRow(RowData.Grid, RowData.RowIndex);
            // Arg1 gets the layout name, Arg2 the default text taken from Arg5, Text the chosen
            // line and WindowType the window for this scenario, and all other columns stay empty.
            var paramCharacterStrings = Enumerable.Repeat(string.Empty, RowData.Grid.ColumnIndexTbl.Count).ToList();
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg1.QuickToString())] = charaName;
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg2.QuickToString())] = smDefaultText;
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Text.QuickToString())] = smChangeText;
            paramCharacterStrings[RowData.Grid.GetColumnIndex(AdvColumnName.WindowType.QuickToString())] = isPrologue ? "MessageWindow" : "MW_Characters_Bottom";
            cmdRow.InitFromStringList(paramCharacterStrings);

            // This command's own Arg1 is replaced with the layout name, so the text command run by
            // base.DoCommand reads it there.
            var rowStrings = RowData.Strings.ToList();
            rowStrings[RowData.Grid.GetColumnIndex(AdvColumnName.Arg1.QuickToString())] = charaName;
            RowData.InitFromStringList(rowStrings);
            var advCommandCharacter = new Utage.AdvCommandCharacter(cmdRow, _dataManager);
            // The picture command runs first, and the base text command follows it.
            advCommandCharacter.DoCommand(engine);

            // 配置小悪魔会話文表示処理
            base.DoCommand(engine);
        }
    }
}
