/*
 * Shows one line of the sales ranking: the character's name and icon from master data, and the
 * total with group separators. The creator sets the rank label through `_txtRank`. A character
 * missing from master data leaves the name and icon as they were.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.Manager;
using JALRERA.Utility;
using JALRERA.UI;

namespace JALRERA.Games
{
	public class CharaGraphRankingRow : ContentChildren<CharaGraphRankingRow>
	{
		[SerializeField] public Text _txtRank;
		[SerializeField] Text _txtName;
		[SerializeField] Image _imgIcon;
		[SerializeField] Text _txtValue;

		public ReactiveProperty<CharactersRow> CharactersRow;
		public ReactiveProperty<CharaGraphData.GraphData> CharaGraphRankingDataProperty = new ReactiveProperty<CharaGraphData.GraphData>();

		void Start()
		{
			CharaGraphRankingDataProperty.Where(data => data != null).Subscribe(data =>
			{
				var charactersRow = Characters.FindMaster(data.character_id);
				if(charactersRow != null)
				{
					_txtName.text = charactersRow.Name;
					_imgIcon.LoadingSprite("characters", charactersRow.Spell);
				}
				_txtValue.text = data.total.ToString("N0");
			}).AddTo(this);
		}
	}
}
