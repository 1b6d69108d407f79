/*
 * Fills the detail popup of one item box entry: whenever SaveItemData receives a row, the name,
 * description, icon background, icon and how-to-use text are taken from the Items, Presents or
 * Avatars master that the row's CategoryID selects. ItemBoxListRow opens this popup and pushes its
 * row with force-notify, so the same row set again still redraws. Because a ReactiveProperty sends
 * its current value on subscribe, a row set before Start runs is still shown once Start
 * subscribes.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALRERA.Utility;

namespace JALRERA.Games {
	/// <summary>
	/// アイテムボックス詳細クラス
	/// </summary>
    public class ItemBoxDetail : JALRERA.UI.TweenBaseObject<ItemBoxDetail> {
		//----------------- インスペクター変数 -----------------//
		[SerializeField]
		private Image			_imgIconBackground;
		[SerializeField]
		private Image			_imgIcon;
		[SerializeField]
		private Image			_imgDevilIcon;
		[SerializeField]
		private TextMeshProUGUI	_txtName;
		[SerializeField]
		private TextMeshProUGUI	_txtDescription;
		[SerializeField]
		private TextMeshProUGUI	_txtHowToUse;
        //----------------- カスタム定数 -----------------//
        /// <summary>
        /// 保存データ
        /// </summary>
		public readonly ReactiveProperty<UserItemDataRow> SaveItemData = new ReactiveProperty<UserItemDataRow>();
        //----------------- 通常イベント -----------------//
		protected override void Start() {
			base.Start();
			// The devil icon starts hidden, and no branch here turns it back on.
			_imgDevilIcon.gameObject.SetActive(false);
			// Null is skipped, since the property starts empty until the opener sets a row.
			SaveItemData.Where(row => row != null).Subscribe(row => {
				// Category IDs outside the three cases leave the texts and icon unchanged.
				switch(row.CategoryID) {
					case (int)ItemCategoryType.Items:
						var items = Items.FindMaster(row.ItemID);
						_txtName.text = items.Name;
						_txtDescription.text = items.Description;
						_imgIconBackground.LoadingSprite("utilities", "BgBlue");
						_imgIcon.LoadingSprite("items", items.ID);
						// The item's BoxDescription fills the HowToUseItemText format, so each
						// item has its own usage text.
						_txtHowToUse.SetTextKeyFormat("HowToUseItemText", items.BoxDescription);
						// 小悪魔が出すアイテムの場合はスプライトを変更
						if(items.Status.GetItemId == ItemID.SmallDevilChance) {
							// The sprite follows the contracted character, read from save data at
							// the moment the row arrives.
							_imgIcon.LoadingSprite("characters", JALRERA.Games.Characters.CurrentRow().SmallDevilName());
						} else {
							_imgIcon.LoadingSprite("items", items.ID);
						}
						break;
					case (int)ItemCategoryType.Presents:
						var presents = Presents.FindMaster(row.ItemID);
						_txtName.text = presents.Name;
						_txtDescription.text = presents.Description;
						// Presents and avatars share the green background, while items use blue.
						_imgIconBackground.LoadingSprite("utilities", "BgGreen");
						_imgIcon.LoadingSprite("presents", presents.ID);
						_txtHowToUse.SetTextKey("HowToUsePresentText");
						break;
					case (int)ItemCategoryType.Avatars:
						var avatars = Avatars.FindMaster(row.ItemID);
						_imgDevilIcon.gameObject.SetActive(false);
						_txtName.text = avatars.Name;
						_txtDescription.text = avatars.Description;
						_imgIconBackground.LoadingSprite("utilities", "BgGreen");
						// Avatar icons come from the "presents" atlas by avatar ID, and avatars
						// reuse the present usage text.
						_imgIcon.LoadingSprite("presents", avatars.ID);
						_txtHowToUse.SetTextKey("HowToUsePresentText");
						break;
				}
			});
		}
	}
}
