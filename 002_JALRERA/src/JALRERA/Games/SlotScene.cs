/*
 * Starts the slot scene: it hides the footer, pushes the statically chosen grade and rate into the
 * machine controller, and forces its state to Initialize.
 */
using JALRERA.Manager;
using JALRERA.Slot;
using JALRERA.UI;
using UnityEngine;

namespace JALRERA.Games
{
    /// <summary>
    /// SlotScene管理
    /// </summary>
    public class SlotScene : BaseScene
    {
        /// <summary>
        /// These fields are static, so values set before this scene loads carry into OnStart. The
        /// grade is Senior if nothing else was set.
        /// </summary>
        public static Grade SelectedGrade = Grade.Senior;
        public static Rate SelectedRate;

        [SerializeField] private SlotMachineController _controller;

        private SlotMachineController Controller
        {
            // When nothing is assigned, the first SlotMachineController found in the scene is
            // cached and used.
            get { return _controller ?? (_controller = FindObjectOfType<SlotMachineController>()); }
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            AnalyticsManager.ContentScreen("スロット","SlotScene");

            UIManager.Footer.gameObject.SetActive(false);

            // Settings are pushed before the state. Forced notifications fire even when the values
            // match the ones from a previous visit.
            Controller.SettingProperty.SetValueAndForceNotify(new Settings(SelectedGrade, SelectedRate));
            Controller.MachineStateProperty.SetValueAndForceNotify(MachineState.Initialize);
        }
        
    }
}
