/*
 * Provides one selectable avatar item in the CharaAvatar lists. CreateAsObservable builds a row
 * and stores the character and avatar master rows in _charaAvatar. Setting that data loads the
 * sprite and switches the toggle to whether the character currently wears the item. Later toggle
 * changes drive the selected label, analytics and sounds. A jacket behaves as a choice the user
 * cannot switch off, while an accessory can be deselected within its group.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using JALRERA.Utility;
using JALRERA.Manager;
using JALRERA.UI;

namespace JALRERA.Games
{
	public class CharaAvatarRow : ContentChildren<CharaAvatarRow>
	{
		[SerializeField] private Toggle        _toggleContents;
		[SerializeField] private Image         _imgAvatar;
		[SerializeField] private Text          _txtSelected;
		[SerializeField] private GameObject    _isWearingIcon;

		/// <summary>
		/// Null until CreateAsObservable sets it; the subscriptions in Start ignore the null state.
		/// </summary>
		private readonly ReactiveProperty<CharaAvatarData> _charaAvatar = new ReactiveProperty<CharaAvatarData>();
		private class CharaAvatarData
		{
			public CharactersRow CharactersRow;
			public CharaAvatarsRow CharaAvatarsRow;

			public bool IsJacket()
			{
				return CharaAvatarsRow.TypeID == (int)CharaAvatar.AvatarType.Jacket;
			}
		}

		/// <summary>
		/// Write-only; CharaAvatar assigns the group for the item's type so that items of one type
		/// exclude each other.
		/// </summary>
		public ToggleGroup ToggleGroup
		{
			set { _toggleContents.group = value; }
		}

		public int ID
		{
			get { return _charaAvatar.Value.CharaAvatarsRow.ID; }
		}

		public static IObservable<CharaAvatarRow> CreateAsObservable(CharactersRow charactersRow, CharaAvatarsRow charaAvatarsRow)
		{
			return
			ContentChildren<CharaAvatarRow>
			.CreateAsObservable()
			.Do(row => row._charaAvatar.SetValueAndForceNotify(new CharaAvatarData{
				CharactersRow = charactersRow,
				CharaAvatarsRow = charaAvatarsRow
			}));
		}

		private void Start()
		{
			targetObject = gameObject;
			// The flag stays true while the row sets its own toggle state, which keeps sounds
			// silent for changes the user did not make.
			var isContentsReseted = true;
			_toggleContents.OnValueChangedAsObservable()
			.Skip(1).Where(_ => _charaAvatar.Value != null)
			.Subscribe(isOn => {
				if (isOn)
				{
					ItemsRow presentRow = _charaAvatar.Value.CharaAvatarsRow.PresentsRow();
					AnalyticsManager.SelectContent("ラジオボタン", presentRow != null ? presentRow.Name : _charaAvatar.Value.CharaAvatarsRow.ID.ToString());
				}
				_txtSelected.enabled = isOn;
				if (_charaAvatar.Value.IsJacket())
				{
					// A jacket that is on becomes non-interactable, so it can only be switched off
					// by another jacket in the group turning on, which re-enables it.
					_toggleContents.interactable = !isOn;

					if (!isContentsReseted && isOn) SoundManager.PlaySE("Select");
				}
				else
				{
					if (!isContentsReseted)
					{
						if (isOn) SoundManager.PlaySE("Select");
						else if (_toggleContents.group.ActiveToggles().FirstOrDefault() == null) SoundManager.PlaySE("Cancel");
					}
				}
			});

			selectedObserver
			.Subscribe(_ => {
				// Because a worn jacket is non-interactable, selecting it again changes nothing.
				if (_toggleContents.interactable) _toggleContents.isOn = !_toggleContents.isOn;
			});

			_charaAvatar
			.Where(a => a != null)
			.Subscribe(characterAvatarData => {
				isContentsReseted = true;
				// Default items load from the characters/avatar folder for their type; all others
				// load from presents.
				var assetPath = characterAvatarData.CharaAvatarsRow.IsDefault() ? "characters/avatar/" + characterAvatarData.CharaAvatarsRow.TypeIdToLower() : "presents";
				_imgAvatar.LoadingSprite(assetPath, characterAvatarData.CharaAvatarsRow.ID);
				var isWearing = characterAvatarData.CharaAvatarsRow.IsSelectedAvatar(characterAvatarData.CharactersRow.ID);
				_isWearingIcon.SetActive(isWearing);
				// Setting isOn here fires the value-changed handler while isContentsReseted is
				// still true, so no sound plays.
				_toggleContents.isOn = isWearing;
				_txtSelected.enabled = isWearing;
				if (_charaAvatar.Value.IsJacket()) _toggleContents.interactable = !isWearing;
				isContentsReseted = false;
			});
		}
	}
}
