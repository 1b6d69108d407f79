/*
 * Shows the slot machine's win label and credit text, driven by the controller's machine state one
 * frame after each change. Standby, Initialize and Start clear the display. AllStoped shows the
 * reward for the drawn lottery pattern, and all other states leave the text as it is.
 */
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JALRERA.Slot {
    public class SlotCreditDisplay : MonoBehaviour {
        [SerializeField]
        private SlotMachineController _controller;
        /// <summary>
        /// Uses the serialized controller, or finds one in the scene and caches it when none was
        /// assigned.
        /// </summary>
        SlotMachineController Controller => _controller ?? (_controller = FindObjectOfType<SlotMachineController>());
        [Header("UI-Text")]
        [SerializeField]
        private TextMeshProUGUI _txtCreditWin;
        [SerializeField]
        private TextMeshProUGUI _txtCredit;
        
        void Start() {
            Controller.MachineStateProperty.DelayFrame(1)
                .Subscribe(state => {
                               switch (state) {
                                   case MachineState.Standby:
                                   case MachineState.Initialize:
                                   case MachineState.Start:
                                       Reset();
                                       break;
                                   case MachineState.AllStoped:
                                       RewardDisplay();
                                       break;
                               }
                           }).AddTo(this);
        }

        private void Reset() {
            _txtCredit.text = string.Empty;
            _txtCreditWin.enabled = false;   
        }

        /// <summary>
        /// The win label is switched on first and then off again for an Empty pattern. Medal and
        /// SoulStone show a localized label, and any other pattern shows the PayoutSpirit amount.
        /// </summary>
        private void RewardDisplay() {
            _txtCreditWin.enabled = true;
            switch (Controller.Settings.LotterySystem.Pattern) {
                case Pattern.Empty:
                    _txtCreditWin.enabled = false;
                    _txtCredit.text = string.Empty;
                    break;
                case Pattern.Medal: 
                    _txtCredit.SetTextKey("GachaMedal");
                    break;
                case Pattern.SoulStone:
                    _txtCredit.SetTextKey("SoulStone");
                    break;
                default:
                    _txtCredit.text = Controller.Settings.PayoutSpirit.Numbers();
                    break;
            }
        }
    }
}
