/*
 * Displays one row of the item box list, bound to one UserItemDataRow. CreateAsObservable builds
 * the row through the base class and pushes the data into SaveItemData with a forced notification.
 * Start subscribes to SaveItemData and uses the row's CategoryID to fill in the name, icon,
 * background and held count from the Items, Presents or Avatars master. The same callback wires
 * the button to selectedObserver, and selectedObserver to opening ItemBoxDetail with that data.
 * The subscription reads the replayed value at once, so SaveItemData must already hold a row when
 * Start runs.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALRERA.Utility;

namespace JALRERA.Games {
	/// <summary>
	/// アイテムボックスリスト行クラス
	/// </summary>
    public class ItemBoxListRow : JALRERA.UI.ContentChildren<ItemBoxListRow> {
		
        //----------------- インスペクター変数 -----------------//
		[SerializeField]
		private Button				_btnContents;
		[SerializeField]
		private Image				_imgBackground;
		[SerializeField]
		private Image				_imgIconBackground;
		[SerializeField]
		private Image				_imgIcon;
		[SerializeField]
		private Image				_imgDevilIcon;
		[SerializeField]
		private TextMeshProUGUI		_txtName;
		[SerializeField]
		private TextMeshProUGUI		_txtItemHoldTitle;
		[SerializeField]
		private TextMeshProUGUI		_txtItemHoldValue;
		[SerializeField]
		private TextMeshProUGUI		_txtAvatarStatus;
        //----------------- カスタム変数 -----------------//
		private UserItemDataRow		_userItemDataRow;
        //----------------- カスタム定数 -----------------//
		/// <summary>
		/// アイテムボックス情報
		/// </summary>
		public readonly ReactiveProperty<UserItemDataRow> SaveItemData = new ReactiveProperty<UserItemDataRow>();
        //----------------- カスタム関数:公開 -----------------//
        /// <summary>
        /// 実態化
        /// </summary>
		public static IObservable<ItemBoxListRow> CreateAsObservable(UserItemDataRow userItemDataRow) {
			// A forced notification makes subscribers run even when the same row object is set
			// again.
			return CreateAsObservable().Do(row => row.SaveItemData.SetValueAndForceNotify(userItemDataRow));
		}
        //----------------- 通常イベント -----------------//
		void Start() {

			_txtItemHoldTitle.SetTextKey("HoldTitleText");

			SaveItemData.Subscribe(saveItemData => {
				// CategoryID is an int, so it is compared against cast ItemCategoryType values.
				// Any other category matches no case and leaves the prefab's texts and images
				// unchanged.
				switch(saveItemData.CategoryID) {
					case (int)ItemCategoryType.Items:
						_txtItemHoldTitle.gameObject.SetActive(true);
						_txtItemHoldValue.gameObject.SetActive(true);
						_imgDevilIcon.gameObject.SetActive(false);
						_txtAvatarStatus.gameObject.SetActive(false);
						var itemsMaster = Items.FindMaster(saveItemData.ItemID);
						_txtName.text = itemsMaster.Name;
						_imgIconBackground.LoadingSprite("utilities", "BgBlue");
						// The custom format adds group separators and a literal counter suffix;
						// 1234 becomes "1,234個".
						_txtItemHoldValue.text = saveItemData.Count.ToString("#,0個");
						// 小悪魔が出すアイテムの場合はスプライトを変更
						if(saveItemData.ItemID == (int)ItemID.SmallDevilChance) {
							// The item that the small devil hands out shows the current
							// character's small devil sprite from the "characters" set instead of
							// an item icon.
							_imgIcon.LoadingSprite("characters", Games.Characters.CurrentRow().SmallDevilName());
						} else {
							_imgIcon.LoadingSprite("items", saveItemData.ItemID);
						}
						break;
					case (int)ItemCategoryType.Presents:
						_txtItemHoldTitle.gameObject.SetActive(true);
						_txtItemHoldValue.gameObject.SetActive(true);
						_imgDevilIcon.gameObject.SetActive(false);
						_txtAvatarStatus.gameObject.SetActive(false);
						var presentsMaster = Presents.FindMaster(saveItemData.ItemID);
						_txtName.text = presentsMaster.Name;
						_imgIconBackground.LoadingSprite("utilities", "BgGreen");
						_txtItemHoldValue.text = saveItemData.Count.ToString("#,0個");
						_imgIcon.LoadingSprite("presents", saveItemData.ItemID);
						break;
					case (int)ItemCategoryType.Avatars:
						_txtItemHoldTitle.gameObject.SetActive(true);
						_txtItemHoldValue.gameObject.SetActive(true);
						// Avatar icons come from the "presents" sprite set. A devil badge appears
						// only when the avatar is tied to a character, and it loads that
						// character's Spell name as the sprite.
						var avatarsMaster = Avatars.FindMaster(saveItemData.ItemID);
						if(avatarsMaster.IsCharactarEmpty()) {
							_imgDevilIcon.gameObject.SetActive(false);
						} else {
							_imgDevilIcon.gameObject.SetActive(true);
							_imgDevilIcon.LoadingSprite("characters", Characters.FindMaster(avatarsMaster.CharacterID).Spell.ToString());
						}
						_txtAvatarStatus.gameObject.SetActive(false);
						_txtName.text = avatarsMaster.Name;
						_imgIconBackground.LoadingSprite("utilities", "BgGreen");
						_txtItemHoldValue.text = saveItemData.Count.ToString("#,0個");
						_imgIcon.LoadingSprite("presents", saveItemData.ItemID);
						break;
				}

				// A tap only emits on the inherited selectedObserver, so taps and other selections
				// reach the same handler.
				_btnContents.OnClickAsObservable()
					.Subscribe(_ => selectedObserver.OnNext(Unit.Default));

				// Plays the confirm sound and opens ItemBoxDetail, handing it the data captured by
				// this notification.
				selectedObserver.Subscribe(_ => {
					JALRERA.Manager.SoundManager.PlaySE("OK");
					ItemBoxDetail.ShowContentsAsObservable()
						.Do(detail => {
							detail.SaveItemData.SetValueAndForceNotify(saveItemData);
						}).Subscribe();
				});
			});
		}
	}
}
