/*
 * A menu row whose MenuType is set in the inspector. On Start it writes a title chosen by that
 * type into its text label. The button, badge and reward contents are only exposed as properties
 * for other code to drive.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;

namespace JALRERA.Games
{
    public class MenuListRow : ContentChildren<MenuListRow>
    {
        [SerializeField]
        MenuType _type = default;
        public MenuType Type => _type;

        [SerializeField]
        Button _button = default;
        public Button Button => _button;

        [SerializeField]
        Image _icon = default;

        [SerializeField]
        TextMeshProUGUI _text = default;
        public TextMeshProUGUI Text => _text;

        [SerializeField]
        Badge _badge = default;
        public Badge Badge => _badge;

        [SerializeField]
        RewardContents _rewardContents = default;
        public RewardContents RewardContents => _rewardContents;

        /// <summary>
        /// Convenience checks on the serialized type.
        /// </summary>
        public bool IsRewardVideo => Type == MenuType.RewardVideo;
        public bool IsPresentBox => Type == MenuType.PresentBox;

        /// <summary>
        /// Maps each MenuType to a fixed key and passes it through ReturnTextKey. Several keys
        /// differ from the enum names; for example, NameChange uses "Rename" and Terms uses
        /// "TermsList", so renaming an enum member leaves its key unchanged. Any type not listed
        /// yields an empty string, which leaves the label blank.
        /// </summary>
        public string Title
        {
            get
            {
                switch (Type)
                {               
                    case MenuType.BackUp: return "BackUp".ReturnTextKey();
                    case MenuType.ContuctUs: return "Contuct".ReturnTextKey();
                    case MenuType.HowToUse: return "HowToUse".ReturnTextKey();
                    case MenuType.ItemBox: return "ItemBox".ReturnTextKey();
                    case MenuType.NameChange: return "Rename".ReturnTextKey();
                    case MenuType.Notice: return "Notice".ReturnTextKey();
                    case MenuType.OfficalTwetter: return "OfficalTwitter".ReturnTextKey();
                    case MenuType.PresentBox: return "Present".ReturnTextKey();
                    case MenuType.Ranking: return "Ranking".ReturnTextKey();
                    case MenuType.RewardVideo: return "RewardVideo".ReturnTextKey();
                    case MenuType.SQ: return "Developer".ReturnTextKey();
                    case MenuType.Terms: return "TermsList".ReturnTextKey();
                    case MenuType.ToggleSoundBGM: return "ToggleSoundBGM".ReturnTextKey();
                    case MenuType.ToggleSoundSE: return "ToggleSoundSE".ReturnTextKey();
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Runs once, so changing _type after Start does not update the label.
        /// </summary>
        void Start()
        {
            Text.text = Title;
        }
    }
}
