/*
 * Runs the avatar screen where a character's jacket, necklace and wrist items are picked. Each
 * non-null row in CharactersRow clears both lists and walks every AvatarType. For each type it
 * adds a CharaAvatarRow for every master avatar that is a default or already present for the
 * character, placed in the toggle group for its type. The change button gathers the active toggle
 * of each group and sends those IDs through the authenticated API, then shows a dialog and
 * dismisses. The shop button opens ShopList in avatar mode and re-pushes CharactersRow when the
 * shop closes so new items appear.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;
using m_api = _SQ.Scripts.Api;

namespace JALRERA.Games
{
	public class CharaAvatar : BaseListContents<CharaAvatar>
	{
		[SerializeField] private Image  _imgBackground;
		[SerializeField] private Button _btnShop;
		[SerializeField] private Button _btnChange;
		[Header("AvatarListContents")]
		[SerializeField] private RectTransform _rectJacketParent;
		[SerializeField] private RectTransform _rectAccessoryParent;
		/// <summary>
		/// Indexed by (int)AvatarType - 1, so one group per enum value in declaration order: Jacket
		/// at 0, Necklace at 1, Wrist at 2.
		/// </summary>
		[SerializeField] private List<ToggleGroup> _toggleGroups;

		public ReactiveProperty<CharactersRow> CharactersRow;
		public ReactiveProperty<AvatarsRow> AvatarsRow;

		protected override void Start()
		{
			base.Start();
			AnalyticsManager.ContentScreen("キャラクターアバター", "CharaAvatar");
			_btnShop
			.OnClickAsObservable()
			.Where(_ => IsShown)
			.Subscribe(_ => {
				AnalyticsManager.SelectContent("ボタン", "プレゼントショップ");
				SoundManager.PlaySE("OK");
				TweenBaseObject<ShopList>.ShowContentsAsObservable()
					.Subscribe(list => {
						// The same ReactiveProperty instance is shared, so pushes made by the shop
						// reach this screen's subscription too.
						list.CharactersRow = CharactersRow;
						list.ShopListType.SetValueAndForceNotify(ShopList.ShopType.Avatar);
						// Re-setting the same value forces the list rebuild below.
						list.OnCloseComplete += () => CharactersRow.SetValueAndForceNotify(CharactersRow.Value);
					});
			});

			_btnChange
			.OnClickAsObservable()
			.Where(_ => IsShown)
			.Subscribe(_ => {
				AnalyticsManager.SelectContent("ボタン", "アバター反映");
				SoundManager.PlaySE("OK");
				var settingAvatarID = new List<m_api.User.SettingAvatarID>();
				var avatarTypeList = new List<AvatarType>((AvatarType[])Enum.GetValues(typeof(AvatarType)));
				avatarTypeList.ForEach(type => {
					// For example, Wrist (3) maps to group index 2.
					var toggleGroup = _toggleGroups[(int)type -1];
					var activeToggle = toggleGroup.ActiveToggles().FirstOrDefault();
					// A group with nothing switched on adds no ID to the request.
					if (activeToggle != null)
					{
						var charaAvatarID = activeToggle.GetComponentInParent<CharaAvatarRow>().ID;
						settingAvatarID.Add(new m_api.User.SettingAvatarID() { ItemID = charaAvatarID });
					}
				});
				// With no selection at all, no request is sent and the screen stays open.
				if (settingAvatarID.Count != 0)
					SettingAvatarAsObservable(CharactersRow.Value.ID, settingAvatarID)
					.AsUnitObservable()
					.DoOnCompleted(() =>
					{
						Dialog.Open(DialogStyle.OK, "アバターを変更しました！");
						Dismiss();
					})
					.Subscribe();
			});

			CharactersRow
			.Where(a => a != null)
			.Subscribe(charaRow => {
				_rectJacketParent.RemoveChildrens();
				_rectAccessoryParent.RemoveChildrens();
				var avatarTypeList = new List<AvatarType>((AvatarType[])Enum.GetValues(typeof(AvatarType)));
				avatarTypeList.ForEach(type => {
					// Jackets get their own list; Necklace and Wrist share the accessory list.
					var contentsParent = type == AvatarType.Jacket ? _rectJacketParent : _rectAccessoryParent;
					CharaAvatars.Master((int)type).ForEach((avatar) => {
						if (avatar.IsDefault() || Avatars.CheckPresent(charaRow.ID, avatar.ID))
						{
							CharaAvatarRow
								.CreateAsObservable(charaRow, avatar)
								.Subscribe(row => {
									var index = (int)type - 1;
									row.ToggleGroup = _toggleGroups[index];
									this.SetScrollContents(row, contentsParent);
								});
						}
					});
				});
			})
			.AddTo(this);
		}

		/// <summary>
		/// Values start at 1 to match master TypeID values; arrays indexed by type subtract 1.
		/// </summary>
		public enum AvatarType
		{
			Jacket = 1,
			Necklace,
			Wrist,
		}

		/// <summary>
		/// Observable.Create defers authentication and the request until subscription, so each
		/// subscriber triggers its own call.
		/// </summary>
		private static IObservable<Unit> SettingAvatarAsObservable(int characterId, List<m_api.User.SettingAvatarID> settingAvatarID = null)
		{
			return
				Observable.Create<Unit>(observer =>
					ApiManager.AuthAsObservable
						.SelectMany(api => api.User.SettingAvatarAsObservable(characterId, settingAvatarID))
						.Subscribe(observer)
				);
		}
	}
}
