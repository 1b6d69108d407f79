// Stand-in for Utage's built-in commands that the game builds or extends: text, character,
// selection, selection end and SendMessageByName.
using UnityEngine;

namespace Utage
{
    /// <summary>Shows a page of text: Arg1 is the speaker's name, Text the message.</summary>
    public class AdvCommandText : AdvCommand
    {
        public AdvCommandText(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            engine.Page.BeginText(ParseCellOptional(AdvColumnName.Arg1, string.Empty), ParseCellOptional(AdvColumnName.Text, string.Empty));
        }
    }

    /// <summary>Shows the character named in Arg1.</summary>
    public class AdvCommandCharacter : AdvCommand
    {
        public AdvCommandCharacter(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            var characterName = ParseCellOptional(AdvColumnName.Arg1, string.Empty);
            if (characterName.Length == 0)
            {
                Debug.LogWarning(ToErrorString("Utage: a character command without a name"));
                return;
            }
            engine.GraphicManager.ShowCharacter(characterName);
        }
    }

    /// <summary>Adds a choice: Text is what it says, Arg1 the label ("*Label") it jumps to.</summary>
    public class AdvCommandSelection : AdvCommand
    {
        private readonly string _jumpLabel;

        public AdvCommandSelection(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
            _jumpLabel = ParseScenarioLabel(AdvColumnName.Arg1);
        }

        public override void DoCommand(AdvEngine engine)
        {
            engine.SelectionManager.AddSelection(ParseCellOptional(AdvColumnName.Text, string.Empty), _jumpLabel);
        }

        public override string[] GetJumpLabels() => new[] { _jumpLabel };
    }

    /// <summary>Shows the choices added so far and waits until one is chosen.</summary>
    public class AdvCommandSelectionEnd : AdvCommand
    {
        public AdvCommandSelectionEnd(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
        }

        public override void DoCommand(AdvEngine engine)
        {
            engine.SelectionManager.Show();
        }

        public override bool Wait(AdvEngine engine) => engine.SelectionManager.IsWaitSelect;
    }

    /// <summary>
    /// Calls the method named in Arg2 on the active GameObject named in Arg1, passing this command;
    /// the receiver reads Arg3 and on, and may set IsWait to hold the scenario.
    /// </summary>
    public class AdvCommandSendMessageByName : AdvCommand
    {
        private readonly string _targetName;
        private readonly string _methodName;

        public AdvCommandSendMessageByName(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
            _targetName = ParseCellOptional(AdvColumnName.Arg1, string.Empty);
            _methodName = ParseCellOptional(AdvColumnName.Arg2, string.Empty);
        }

        public bool IsWait { get; set; }

        public override void DoCommand(AdvEngine engine)
        {
            var target = GameObject.Find(_targetName);
            if (target == null)
            {
                Debug.LogError(ToErrorString($"Utage: no active object {_targetName}"));
                return;
            }
            target.SendMessage(_methodName, this);
        }

        public override bool Wait(AdvEngine engine) => IsWait;
    }
}
