/*
 * Shows one profile question with the character's answer, and tints two divider lines with the
 * character's theme color. CreateAsObservable packs the character row and question row into
 * ProfileData, and Start redraws the row from it.
 */
using System;
using UnityEngine.UI;
using JALRERA.Utility;
using UniRx;
using JALRERA.UI;
using UnityEngine;
using TMPro;
using JALRERA.Manager;

namespace JALRERA.Games
{
    public class CharaProfileListRow : ContentChildren<CharaProfileListRow>
    {
        [SerializeField] TextMeshProUGUI _txtTitle;
        [SerializeField] TextMeshProUGUI _txtValue;
        [SerializeField] Image _imgLine1;
        [SerializeField] Image _imgLine2;
        /// <summary>
        /// Private, so only CreateAsObservable supplies the data.
        /// </summary>
        readonly ReactiveProperty<CharaProfileData> ProfileData = new ReactiveProperty<CharaProfileData>();
        /// <summary>
        /// Pairs a character with a question; CharaAnswer asks the question row for the answer
        /// keyed by the character's ID.
        /// </summary>
        public struct CharaProfileData
        {
            public CharactersRow CharactersRow;
            public CharaQuestionsRow QuestionsRow;

            public string CharaAnswer()
            {
                return QuestionsRow.CharaAnswer(CharactersRow.ID);
            }
        }

        public static IObservable<CharaProfileListRow> CreateAsObservable(CharactersRow charactersRow, CharaQuestionsRow charaQuestionsRow)
        {
            return ContentChildren<CharaProfileListRow>.CreateAsObservable().Do(row =>
            {
                row.ProfileData.SetValueAndForceNotify(new CharaProfileData { CharactersRow = charactersRow, QuestionsRow = charaQuestionsRow });
            });
        }

        void Start()
        {
            ProfileData.Subscribe(profileData =>
            {
                // The "{0}" format turns each value into text and writes an empty string for a
                // null value.
                _txtTitle.text = string.Format("{0}", profileData.QuestionsRow.Value);
                _txtValue.text = string.Format("{0}", profileData.CharaAnswer());

                var themeColor = profileData.CharactersRow.ThemeColor();
                // Both lines take the same theme color through one chained assignment.
                _imgLine2.color = _imgLine1.color = themeColor;

            });
        }
    }
}
