using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALRERA.UI;
using JALRERA.Utility;

namespace JALRERA.Games
{
    /// <summary>
    /// Detail panel of one summon: icon, name, rarity, type, level, description and skill.
    /// </summary>
    public class SummonDetail : TweenBaseObject<SummonDetail>
    {
        [Header("Summon Detail")]
        [SerializeField] Image _imgIcon;
        [SerializeField] Image _imgTypeBG;
        [SerializeField] TextMeshProUGUI _txtName;
        [SerializeField] TextMeshProUGUI _txtRare;
        [SerializeField] TextMeshProUGUI _txtType;
        [SerializeField] TextMeshProUGUI _txtLevel;
        [SerializeField] TextMeshProUGUI _txtDescription;
        [SerializeField] TextMeshProUGUI _txtSkill;

        /// <summary>
        /// Fills the panel from the master row and, when owned, its save data.
        /// </summary>
        /// <param name="row">小鬼のマスター</param>
        /// <param name="fromGacha">ガチャの結果から開いた (the close button reads "Ok")</param>
        public void ContentsUpdate(SummonCharactersRow row, bool fromGacha = false)
        {
            var data = SummonCharacters.FindSaveData(row.ID);
            var type = row.GetSummonType();

            _imgIcon.LoadingSprite("summons", row.ID);
            _imgTypeBG.LoadingSprite("utilities",
                row.IsBalanceType() ? "BgGreen" : (row.TypeID == 1) ? "BgPink" : "BgBlue");

            _txtName.text = row.Name;
            _txtRare.text = new string('★', row.Rare);
            _txtType.text = (type != null) ? type.Name : string.Empty;
            _txtLevel.text = (data == null) ? string.Empty : (data.IsLevelMax()) ? "Max" : $"Lv.{data.Level}";
            _txtDescription.text = row.Description;
            _txtSkill.text = row.Skill;

            _btnClose.GetComponentInChildren<TextMeshProUGUI>().SetTextKey(fromGacha ? "Ok" : "Close");
        }
    }
}
