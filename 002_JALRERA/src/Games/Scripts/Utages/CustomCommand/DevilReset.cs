/*
 * Re-runs DevilCharacter on this command's own row unchanged, so its Arg columns are read as
 * DevilCharacter's arguments. A new DevilCharacter is built on each run.
 */
using UnityEngine;
using Utage;
using Debug = UnityEngine.Debug;

namespace Games.Scripts.Utages.CustomCommand
{
    public class DevilReset : AdvCommand
    {
        private DevilCharacter _devilCharacter;
        private readonly AdvSettingDataManager _dataManager;

        public DevilReset(StringGridRow row, AdvSettingDataManager dataManager) : base(row)
        {
            _dataManager = dataManager;
        }

        public override void DoCommand(AdvEngine engine)
        {
            _devilCharacter = new DevilCharacter(RowData, _dataManager);
            Debug.Log("DevilReset");
            _devilCharacter.DoCommand(engine);
        }
    }
}
