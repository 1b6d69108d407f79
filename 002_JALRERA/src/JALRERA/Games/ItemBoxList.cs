/*
 * Shows the player's item box as a scrolling list whose content is chosen by a row of type
 * toggles. Start sets the localized labels, shows the header and footer and reports the screen to
 * analytics. It then subscribes to ListTypeProperty: each value clears the content parent and
 * either shows the empty frame with a message or creates one ItemBoxListRow per entry of the
 * matching categories. The toggles and the property drive each other: a toggle turned on writes
 * its index into the property, and the property turns on its toggle when they differ.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALRERA.Utility;

namespace JALRERA.Games {
	/// <summary>
	/// アイテムボックスリストクラス
	/// </summary>
    public class ItemBoxList : JALRERA.UI.BaseListContents<ItemBoxList> {
		/// <summary>
		/// The order must match _typeToggles, because toggle indexes are cast to ListType and back.
		/// Avatars has no case body, so it only clears the content and leaves the empty frame as
		/// the previous type left it.
		/// </summary>
		public enum ListType {
			Items,
			Presents,
			Avatars,
		}
        //----------------- カスタム変数 -----------------//
		/// <summary>
		/// 表示リスト行
		/// </summary>
		public readonly ReactiveProperty<ListType> ListTypeProperty = new ReactiveProperty<ListType>();
        //----------------- インスペクター変数 -----------------//
		[SerializeField]
		private GameObject								_emptyFrame;
		[SerializeField]
		private TextMeshProUGUI							_txtEmptyTitle;
		[SerializeField]
		private List<Toggle>							_typeToggles;
		[SerializeField]
		private TextMeshProUGUI							_txtTitle;
		[SerializeField]
		private TextMeshProUGUI							_txtToggleItem;
		[SerializeField]
		private TextMeshProUGUI							_txtTogglePresent;
        //----------------- 通常イベント -----------------//
		protected override void Start() {
			base.Start();
			
			_txtTitle.SetTextKey("ItemBox");
			_txtToggleItem.SetTextKey("Item");
			_txtTogglePresent.SetTextKey("Present");

			_btnClose.GetComponentInChildren<TextMeshProUGUI>().text = TMP_Extentions.ReturnTextKey("BackKana");
			JALRERA.Manager.UIManager.Header.gameObject.SetActive(true);
			JALRERA.Manager.UIManager.Footer.gameObject.SetActive(true);

			JALRERA.Manager.AnalyticsManager.ContentScreen("アイテムボックス", "ItemBoxList");

			// A ReactiveProperty replays its current value on Subscribe, so the Items list, the
			// default value, is built as soon as Start runs.
			ListTypeProperty.Subscribe(type => {
				// 先ず内容物を全削除
				_rectContentsParent.RemoveChildrens();
				
				switch(type) {
					case ListType.Items: {
						var items = Items.GetCategoryLists(ItemCategoryType.Items);
						_emptyFrame.SetActive(items.Count <= 0);
						if(_emptyFrame.activeSelf) {
							_txtEmptyTitle.SetTextKey("EmptyItemText");
						} else {
							// SelectMany merges the per-item creation streams, so rows are
							// appended as each creation completes.
							items.ToObservable()
								.SelectMany(ItemBoxListRow.CreateAsObservable)
								.Subscribe(row => SetScrollContents<ItemBoxListRow>(row));
						}
						break;
					}
					case ListType.Presents: {
						var presents = Items.GetCategoryLists(ItemCategoryType.Presents);
						var avatars = Items.GetCategoryLists(ItemCategoryType.Avatars);
						// The Presents tab also lists Avatars entries, and it counts as empty only
						// when both lists are empty; the two streams run separately, so their rows
						// can interleave.
						_emptyFrame.SetActive(presents.Count <= 0 && avatars.Count <= 0);
						if(_emptyFrame.activeSelf) {
							_txtEmptyTitle.SetTextKey("EmptyPresentText");
						} else {
							presents.ToObservable()
								.SelectMany(ItemBoxListRow.CreateAsObservable)
								.Subscribe(row => SetScrollContents<ItemBoxListRow>(row));

							avatars.ToObservable()
								.SelectMany(ItemBoxListRow.CreateAsObservable)
								.Subscribe(row => SetScrollContents<ItemBoxListRow>(row));
						}
						break;
					}
					case ListType.Avatars:
						break;
				}

				// アクティブ表示と違ったら表示切り替えてやる
				var listType = (ListType)_typeToggles.IndexOf(_typeToggles.Find(toggle => toggle.isOn));
				if(listType != type) {
					// Turning the toggle on fires its handler below, but the property already
					// equals this type there, so no sound plays and no second rebuild happens.
					_typeToggles[(int)type].isOn = true;
				}
			});

			_typeToggles.ForEach(toggle => {
				// The active toggle is made non-interactable so it can't be pressed again.
				toggle.interactable = !toggle.isOn;
				// UniRx emits the toggle's current value on subscribe; Skip(1) drops it so only
				// real changes are handled.
				toggle.OnValueChangedAsObservable().Skip(1).Subscribe(isOn => {
					toggle.interactable = !isOn;
					if(!isOn) {
						// Resets the animator so a toggle that was switched off does not stay in
						// its highlighted look.
						toggle.animator.ResetTrigger("Highlighted");
						toggle.animator.SetTrigger("Normal");
					} else {
						var listType = (ListType)_typeToggles.IndexOf(toggle);
						if(ListTypeProperty.Value != listType) {
							JALRERA.Manager.SoundManager.PlaySE("Select");
							ListTypeProperty.SetValueAndForceNotify(listType);
						}
					}
				});
			});
		}
	}
}
