/*
 * Runs the album screen for one character. Each non-null row pushed into CharactersRow resets the
 * name, heart gauge, premium and change buttons, then clears and rebuilds the story and still
 * lists. The premium button opens a CharaPremiumDetail with the character's save data. When that
 * detail closes, the button compares premium counts and re-notifies CharactersRow if they changed,
 * so the whole view redraws. The change button opens an ItemDetail for the shown row, and when its
 * use-item stream completes it refreshes the current contract data, this screen and the scene's
 * CharaList.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games
{
	public class CharaAlbum : BaseListContents<CharaAlbum>
	{
		[SerializeField] private TextMeshProUGUI _txtTitle;
		[Header("Premium")]
		[SerializeField] private Image  _imgPremium;
		[SerializeField] private Button _btnPremium;
		[Header("AlbumContents")]
		[SerializeField] private Image _imgBackground;
		[SerializeField] private HeartGauge _heartGauge;
		[Header("AlbumListContents")]
		[SerializeField] private RectTransform _rectStoryParent;
		[SerializeField] private RectTransform _rectStillParent;
		[SerializeField] private TextMeshProUGUI _txtStory;
		[SerializeField] private TextMeshProUGUI _txtStill;
		[Header("Change")]
		[SerializeField] private TextMeshProUGUI _txtName;
		[SerializeField] private Button _btnChange;
		[SerializeField] private TextMeshProUGUI _txtChange;

		public ReactiveProperty<CharactersRow> CharactersRow;

		protected override void Start()
		{
			base.Start();
			_txtTitle.SetTextKey("Album");
			_txtChange.SetTextKey("ContractChange");
			_txtStory.SetTextKey("Story");
			_txtStill.SetTextKey("Still");

			AnalyticsManager.ContentScreen("キャラクターアルバム", "CharaAlbum");
			_btnPremium
			.OnClickAsObservable()
			.Subscribe(_ => {
				AnalyticsManager.SelectContent("ボタン", "プレミアム購入");
				SoundManager.PlaySE("OK");
				// The released premium count is read before the detail opens so that the close
				// handler can tell whether a purchase happened while it was shown.
				var charaData = Characters.FindSaveData(CharactersRow.Value.ID);
				var prevPremiumCount = charaData.PremiumReleasedCount();
				TweenBaseObject<CharaPremiumDetail>.ShowContentsAsObservable()
						.Subscribe(detail => {
							detail.CharacterData.SetValueAndForceNotify(charaData);
							detail.OnCloseStart += () =>
							{
								// If the count went from 2 to 3, the button is hidden and the row
								// is re-pushed; if it is still 2, nothing is redrawn.
								if (prevPremiumCount != charaData.PremiumReleasedCount())
								{
									_btnPremium.gameObject.SetActive(false);
									// Re-pushing the current row reruns the CharactersRow
									// subscription below, rebuilding gauge and lists from the
									// updated save data.
									CharactersRow.CurrentForceNotify();
								}
							};
						});
			});
			_btnClose.GetComponentInChildren<TextMeshProUGUI>().text = TMP_Extentions.ReturnTextKey("BackKana");
			_btnChange
			.OnClickAsObservable()
			.Where(_ => IsShown)
			.Subscribe(_ => {
				AnalyticsManager.SelectContent("ボタン", "契約書");
				SoundManager.PlaySE("OK");
				TweenBaseObject<ItemDetail>.ShowContentsAsObservable()
				.SelectMany(itemDetail => {
					itemDetail.CharactersRow.SetValueAndForceNotify(CharactersRow.Value);
					return itemDetail.OnUseItemObservable;
				})
				.DoOnCompleted(() => {
					AnalyticsManager.ContentScreen("キャラクター詳細", "CharaDetail");
					Dialog.Open(DialogStyle.OK, TMP_Extentions.ReturnTextKeyFormat("ChangeCharaComp", CharactersRow.Value.Name));
					Characters.UpdateCurrentData();
					CharactersRow.CurrentForceNotify();
					// The first CharaList found in the scene is re-notified so its rows show the
					// new contract as well.
					UnityEngine.Object.FindObjectOfType<CharaList>().CharactersRowList.CurrentForceNotify();
					_btnChange.gameObject.SetActive(false);
				})
				.Subscribe();
			});

			CharactersRow
			.Where(a => a != null)
			.Subscribe(charaRow => {
				_txtName.text = charaRow.Name;
				// Offered only for an enabled character that is not already the current contract
				// character.
				_btnChange.gameObject.SetActive(charaRow.ID != Characters.CurrentData().CharacterID && charaRow.Enable);
				var characterData = Characters.FindSaveData(charaRow.ID);
				_btnPremium.gameObject.SetActive(false);
				_heartGauge.CharacterDataProperty.SetValueAndForceNotify(characterData);
				// Children are cleared before each rebuild so repeated notifications do not stack
				// duplicate rows.
				_rectStoryParent.RemoveChildrens();
				// Chapters are numbered from 1 to MaxChapter inclusive: with MaxChapter 3, rows
				// for chapters 1, 2 and 3 are created, and with 0 none are.
				for (var i = 1; i <= charaRow.MaxChapter; i++)
				{
					CharaStoryRow
						.CreateAsObservable(new CharaStoryData(charaRow.ID, i))
						.Subscribe(row => this.SetScrollContents(row, _rectStoryParent));
				}
				_rectStillParent.RemoveChildrens();
				CharaStills.MasterRows(charaRow.ID)
					.ToObservable()
					.SelectMany(CharaStillRow.CreateAsObservable)
					.Subscribe(row => this.SetScrollContents(row, _rectStillParent));
			})
			.AddTo(this);
		}
	}
}
