/*
 * Debug overlay for the slot machine. It can close itself, switch auto play, and force the next
 * lottery pattern from flag toggles. A frame after each state change, StartWait applies any forced
 * pattern before the spin begins, and Start writes the current settings and lottery state into the
 * two text fields.
 */
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Slot {
    public class SlotDebugPanel : MonoBehaviour {
        [SerializeField]
        private SlotMachineController _controller;
        SlotMachineController Controller => _controller ?? (_controller = FindObjectOfType<SlotMachineController>());
        [Header("Debug")]
        [SerializeField]
        private Button _btnClose;
        [SerializeField]
        private Text _txtSettings;
        [SerializeField]
        private Text _txtLottery;
        [SerializeField]
        private Toggle _toggleAutoPlay;
        [SerializeField]
        private Toggle _toggleSevenFlag;
        [SerializeField]
        private Toggle _toggleBarFlag;
        [SerializeField]
        private Toggle _toggleTicketFlag;

        void Start() {
            _btnClose.OnClickAsObservable().Subscribe(_ => {this.gameObject.SetActive(false);});
            // Turning auto play on goes through StartAutoPlay, but turning it off only clears
            // IsAuto.
            _toggleAutoPlay.OnValueChangedAsObservable()
                .Subscribe(isOn => {
                               if (isOn) {
                                   Controller.Settings.StartAutoPlay();
                               }
                               else {
                                   Controller.Settings.IsAuto = false;
                               }
                           });
            Controller.MachineStateProperty.DelayFrame(1)
                .Subscribe(state => {
                               switch (state) {
                                   case MachineState.StartWait:
                                       // Flags are checked in order, ticket, then bar, then seven,
                                       // so with ticket and seven both on the ticket pattern wins.
                                       // The ticket flag gives Summons for a beginner and Draw
                                       // otherwise.
                                       var pattern = Pattern.Empty;
                                       if (_toggleTicketFlag.isOn) {
                                           pattern = Controller.Settings.IsBegginer ? Pattern.Summons : Pattern.Draw;
                                       }
                                       else if (_toggleBarFlag.isOn) {
                                           pattern = Pattern.Magic;
                                       } else if (_toggleSevenFlag.isOn) {
                                           pattern = Pattern.Summons;
                                       }

                                       // With no flag on the pattern stays Empty, and the
                                       // lottery's own draw is left alone.
                                       if (pattern != Pattern.Empty) {
                                           Controller.Settings.LotterySystem.SetPattern(pattern);
                                       }

                                       break;
                                   case MachineState.Start:
                                       _txtSettings.text = Controller.Settings.ToString();
                                       _txtLottery.text = Controller.Settings.LotterySystem.ToString();
                                       break;
                               }
                           }).AddTo(this);
        }
    }
}
