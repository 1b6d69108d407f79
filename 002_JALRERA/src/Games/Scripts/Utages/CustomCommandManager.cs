/*
 * Hooks this project's scenario commands into Utage's parser. OnBootInit adds CreateCustomCommand
 * to the parser's OnCreateCustomCommandFromID event, and that handler builds the command class
 * matching the row's id string.
 */
using Games.Scripts.Utages.CustomCommand;
using Utage;

namespace Games.Scripts.Utages
{
    public class CustomCommandManager : AdvCustomCommandManager
    {
        public override void OnBootInit()
        {
            AdvCommandParser.OnCreateCustomCommandFromID
                += CreateCustomCommand;
        }

        public override void OnClear()
        {
        }

        public void CreateCustomCommand(string id, StringGridRow row,
            AdvSettingDataManager dataManager, ref AdvCommand command)
        {
            // An id not listed here leaves command unchanged; three commands take only the row,
            // and the rest also receive the setting data manager.
            switch (id)
            {
                case "DevilMessage":
                    command = new DevilMessage(row, dataManager); break;
                case "DevilReset":
                    command = new DevilReset(row, dataManager); break;
                case "WaitJump":
                    command = new WaitJump(row, dataManager); break;
                case "TalkSelectionLottery":
                    command = new TalkSelectionLottery(row); break;
                case "TalkSelection":
                    command = new TalkSelection(row); break;
                case "QuestionLottery":
                    command = new QuestionLottery(row); break;
                case "LittleDevilMessagesTutorial":
                    command = new LittleDevilMessagesTutorial(row, dataManager); break;
            }
        }
    }
}
