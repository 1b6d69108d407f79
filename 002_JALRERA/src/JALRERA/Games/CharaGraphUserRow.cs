/*
 * Shows one contribution entry in the user tab: the character's name and icon from master data,
 * and the value with group separators, e.g. 12,345 in a culture that uses commas. An unknown
 * `character_id` leaves the name and icon unchanged.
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
	public class CharaGraphUserRow : ContentChildren<CharaGraphUserRow>
	{
		[SerializeField] Text _txtName;
		[SerializeField] Image _imgIcon;
		[SerializeField] Text _txtValue;

		public ReactiveProperty<CharactersRow> CharactersRow;
		public ReactiveProperty<CharaGraphData.UserData> CharaGraphUserDataProperty = new ReactiveProperty<CharaGraphData.UserData>();

		void Start()
		{
			CharaGraphUserDataProperty.Where(data => data != null).Subscribe(data =>
			{
				var charactersRow = Characters.FindMaster(data.character_id);
				if(charactersRow != null)
				{
					_txtName.text = charactersRow.Name;
					_imgIcon.LoadingSprite("characters", charactersRow.Spell);
				}
				_txtValue.text = data.value.ToString("N0");
			}).AddTo(this);
		}
	}
}
