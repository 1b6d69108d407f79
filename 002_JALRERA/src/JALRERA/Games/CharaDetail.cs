/*
 * Runs the character detail screen. Each non-null row in CharactersRow sets the name, portrait and
 * theme-coloured profile frame, and decides whether the change button shows. It then rebuilds the
 * profile list with one CharaProfileListRow per CharaQuestions master row. The avatar and album
 * buttons open CharaAvatar and CharaAlbum, enable their close buttons and hand them this screen's
 * CharactersRow property. When those screens close, this screen logs itself to analytics again.
 * The change button follows the same ItemDetail flow as CharaAlbum.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;
using System.Linq;
using m_api = _SQ.Scripts.Api;

namespace JALRERA.Games
{
	public class CharaDetail : BaseListContents<CharaDetail>
	{
		[Header("Button")]
		[SerializeField] private Button  _btnAvatar;
		[SerializeField] private Button  _btnAlbum;
		[SerializeField] private Button  _btnChange;

		[Header("Contents")]
		[SerializeField] private Image  _imgBackground;
		[SerializeField] private Image  _imgRibbon;
		[SerializeField] private Image  _imgChara;
		[SerializeField] private TextMeshProUGUI _txtName;

		[Header("Profiles")]
		[SerializeField] private Image _imgProfileFrame;
		[SerializeField] private Image _imgLineFirst;

		public ReactiveProperty<CharactersRow> CharactersRow;

		protected override void Start()
		{
			base.Start();
			AnalyticsManager.ContentScreen("キャラクター詳細", "CharaDetail");
			_btnAvatar
			.OnClickAsObservable()
			.Where(_ => IsShown)
			.Subscribe(_ => {
				AnalyticsManager.SelectContent("ボタン", "アバター");
				SoundManager.PlaySE("OK");
				TweenBaseObject<CharaAvatar>.ShowContentsAsObservable()
				.Subscribe(charaAvatar => {
					charaAvatar.CloseButtonEnable.SetValueAndForceNotify(true);
					// Assigning the property object rather than its value means any push made
					// inside the avatar screen, such as after a shop visit, also reruns this
					// screen's subscription.
					charaAvatar.CharactersRow = CharactersRow;
					charaAvatar.OnCloseComplete += () =>
					{
						AnalyticsManager.ContentScreen("キャラクター詳細", "CharaDetail");
					};
				});
			});

			_btnAlbum
			.OnClickAsObservable()
			.Where(_ => IsShown)
			.Subscribe(_ => {
				AnalyticsManager.SelectContent("ボタン", "アルバム");
				SoundManager.PlaySE("OK");
				TweenBaseObject<CharaAlbum>.ShowContentsAsObservable()
				.Subscribe(charaAlbum => {
					charaAlbum.CloseButtonEnable.SetValueAndForceNotify(true);
					// Shared the same way, so a premium purchase or contract change in the album
					// redraws this screen too.
					charaAlbum.CharactersRow = CharactersRow;
					charaAlbum.OnCloseComplete += () =>
					{
						AnalyticsManager.ContentScreen("キャラクター詳細", "CharaDetail");
					};
				});
			});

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
					Dialog.Open(DialogStyle.OK, $"{CharactersRow.Value.Name} に契約を変更しました");
					Characters.UpdateCurrentData();
					CharactersRow.CurrentForceNotify();
					// The first CharaList in the scene is re-notified so the list also reflects
					// the new contract.
					UnityEngine.Object.FindObjectOfType<CharaList>().CharactersRowList.CurrentForceNotify();
					_btnChange.gameObject.SetActive(false);
				})
				.Subscribe();
			});

			CharactersRow
			.Where(a => a != null)
			.Subscribe(charactersRow => {
				_txtName.text = charactersRow.Name;
				_imgChara.LoadingSprite("characters", charactersRow.ID);
				var displayColor = charactersRow.ThemeColor();
				_btnAlbum.gameObject.SetActive(true);
				// Hidden first on every refresh and shown again below only when the conditions
				// hold, so the state never carries over from a previous row.
				_btnChange.gameObject.SetActive(false);
				_scrollRect.gameObject.SetActive(true);
				_imgProfileFrame.color = displayColor;
				_imgLineFirst.color = displayColor;
				// Shown only for an enabled character that is not the current contract character.
				if (charactersRow.ID != Characters.CurrentData().CharacterID && charactersRow.Enable)
				{
					_btnChange.gameObject.SetActive(true);
				}
				// Children are cleared before the rebuild so repeated notifications do not
				// duplicate profile rows.
				_rectContentsParent.RemoveChildrens();
				CharaQuestions.Master()
				.ToObservable()
				.SelectMany(row => CharaProfileListRow.CreateAsObservable(charactersRow, row))
				.Subscribe(row => row.SetParent(_rectContentsParent));
			})
			.AddTo(this);
		}

		/// <summary>
		/// Observable.Create delays authentication and the use-item request until subscription; the
		/// item count defaults to 1.
		/// </summary>
		private static IObservable<Unit> UseSavaItemDataAsObservable(int itemId, int characterId, int itemValue = 1)
		{
			var useItemData = new m_api.Item.UseItemData
			{
				ItemId = itemId,
				Value = itemValue,
				CharacterId = characterId
			};

			return
			Observable.Create<Unit>(observer =>
				ApiManager.AuthAsObservable
					.SelectMany(api => api.Item.UseItemDataAsObservable(useItemData))
					.Subscribe(observer)
			);
		}
	}
}
