/*
 * Draws one character's bar in the graph tab: icon, total with group separators, and a bar fill
 * equal to the ratio of the total to `_maxTotal`. `_maxTotal` is read only when the data arrives,
 * so the list sets it before pushing the data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.Manager;
using JALRERA.Utility;
using JALRERA.UI;
using Firebase.Database;

namespace JALRERA.Games
{
	public class CharaGraphListRow : ContentChildren<CharaGraphListRow>
	{

		[SerializeField] Image _charaGraphBar;
		[SerializeField] Image _imgIcon;
		[SerializeField] public Text _txtNumber;
		[SerializeField] RawImage _imgRank;


		public ReactiveProperty<CharaGraphData.GraphData> CharaGraphDataProperty = new ReactiveProperty<CharaGraphData.GraphData>();
		public LongReactiveProperty _maxTotal = new LongReactiveProperty();

		void Start()
		{
			CharaGraphDataProperty.Where(data => data != null).Subscribe(data =>
			{
				var charactersRow = Characters.FindMaster(data.character_id);
				if(charactersRow != null)
					_imgIcon.LoadingSprite("characters", charactersRow.Spell);
				_txtNumber.text = data.total.ToString("N0");
				// For example, a total of 500 with a maximum of 2,000 gives 0.25. A maximum of 0
				// leaves the bar empty instead of dividing by zero.
				_charaGraphBar.fillAmount = _maxTotal.Value > 0 ? (float)data.total / _maxTotal.Value : 0f;
			}).AddTo(this);
		}
	}
}
