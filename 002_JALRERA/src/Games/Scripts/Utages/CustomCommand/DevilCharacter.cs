/*
 * Shows a devil character on stage by running Utage's stock character command with a row that
 * holds only the character name, then drives the Live2D model once it appears. Arguments are read
 * from the script row in the constructor. DoCommand swaps the row's contents for the stock command
 * and restores them afterwards. Input is held off until a CubismModel exists, and on the first
 * frame one is found the costume parameters and Animator triggers are set. DevilMessage and
 * DevilReset reuse this command by passing rows to it.
 */
using System;
using System.Linq;
using Live2D.Cubism.Core;
using JALRERA.Games;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Utage;
using Debug = UnityEngine.Debug;

namespace Games.Scripts.Utages.CustomCommand
{
    // 悪魔キャラ表示コマンド
    public class DevilCharacter : AdvCommand
    {
        /// <summary>
        /// Not readonly because DoCommand replaces a name containing the DevilName placeholder with
        /// that parameter's value, so later runs of the same instance reuse the resolved name.
        /// </summary>
        private string _charaName;
        private readonly string _sheetName;
        private readonly string _emptyCode;
        private readonly string _pose;
        private readonly string _expression;
        private readonly string _faceEffect;
        private AdvCommandCharacter _cmdCharacter;
        private readonly AdvSettingDataManager _dataManager;
        /// <summary>
        /// Row strings as read in the constructor, used to put the row back after the stock
        /// character command has read its temporary contents.
        /// </summary>
        private readonly string[] _rowStrings;

        public DevilCharacter(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
            _charaName = ParseCellOptional(AdvColumnName.Arg1, string.Empty);
            _sheetName = ParseCellOptional(AdvColumnName.Arg2, "DevilsTalk");
            _emptyCode = ParseCellOptional(AdvColumnName.Arg3, "ON");
            // The pose default depends on the sheet: a "PrologueTalk" sheet gives "Pose_Stand1",
            // and any other sheet, including the "DevilsTalk" default, gives "Pose_Sit1".
            _pose = ParseCellOptional(AdvColumnName.Arg4, _sheetName.Equals("PrologueTalk") ? "Pose_Stand1" : "Pose_Sit1");
            _expression = ParseCellOptional(AdvColumnName.Arg5, "Idle1");
            _faceEffect = ParseCellOptional(AdvColumnName.Arg6, "Default");
            _dataManager = dataManager;
            _rowStrings = RowData.Strings;
        }

        public override void DoCommand(AdvEngine engine)
        {
            if (_charaName.Contains("<param=DevilName>"))
                _charaName = engine.Param.GetParameterString("DevilName");

            var devilRow = Characters.Master().Find(row => row.Spell == _charaName);
            // A name with no match in the master falls back to index 0, which is passed on as the
            // Animator's DevilIndex.
            var devilIndex = devilRow != null ? devilRow.ID : 0;
            var currentChapter = engine.Param.GetParameterInt("CurrentChapter");
            // Only Arg1 is filled, so the stock character command sees just the name with every
            // other column empty.
            var paramStringsCharacter = Enumerable.Repeat(string.Empty, RowData.Grid.ColumnIndexTbl.Count).ToList();
            paramStringsCharacter[RowData.Grid.GetColumnIndex(AdvColumnName.Arg1.QuickToString())] = _charaName;

            RowData.InitFromStringList(paramStringsCharacter);

            _cmdCharacter = new AdvCommandCharacter(RowData, _dataManager);
            _cmdCharacter.DoCommand(engine);

            // The stock command has already read the row, so the row is restored for any later
            // reader of it.
            RowData.InitFromStringList(_rowStrings.ToList());

            // Cleared here and set back to true inside the subscription once a model has been
            // found.
            engine.UiManager.IsInputTrigCustom = false;

            var isPlay = true;

            // Polls every frame for a CubismModel, and the Where skips frames without one. The
            // first frame that finds a model runs the setup and clears isPlay, so the TakeWhile
            // ends the stream on the next frame with a model.
            engine.gameObject.UpdateAsObservable()
                .Select(_ => UnityEngine.Object.FindObjectOfType<CubismModel>())
                .Where(target => target != null)
                .TakeWhile(_ => isPlay)
                .Subscribe(target =>
                {
                    engine.UiManager.IsInputTrigCustom = true;
                    // 衣装差分設定
                    var costumeLabel = _charaName + "_EP" + currentChapter + "_10";
                    // Costume variants apply only on a label built from name and chapter. With
                    // name "Lucifer" and chapter 3 the label must be "Lucifer_EP3_10", and
                    // ParamCloth is then set to 3.
                    if (costumeLabel == engine.Page.ScenarioLabel)
                    {
                        var parameters = target.Parameters.ToList();
                        parameters.Find(param => param.Id == "ParamCloth").Value = currentChapter;
                        // Arg3 "OFF" sets hat and wing to 0, and any other value, including the
                        // "ON" default, sets them to 1.
                        parameters.Find(param => param.Id == "ParamHat").Value = _emptyCode.Equals("OFF") ? 0 : 1;
                        parameters.Find(param => param.Id == "ParamWing").Value = _emptyCode.Equals("OFF") ? 0 : 1;
                        target.ForceUpdateNow();
                    }
                    // Face effect, expression and pose come from Arg6, Arg5 and Arg4 and are used
                    // directly as Animator trigger names, set after DevilIndex.
                    var anim = target.gameObject.GetComponent<Animator>();
                    anim.SetInteger("DevilIndex", devilIndex);
                    anim.SetTrigger(_faceEffect);
                    anim.SetTrigger(_expression);
                    anim.SetTrigger(_pose);
                    isPlay = false;
                });
        }
    }
}
