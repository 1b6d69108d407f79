/*
 * Shows one row of presents that a devil can give, bound either to a PresentsRow or to an
 * AvatarsRow, depending on which CreateAsObservable overload built it. The other property stays
 * null. In Start, the non-null property picks the icon, the background colour, the held count and,
 * for avatars, whether the avatar has already been given. A tap plays a sound, logs analytics and
 * opens HellPresentDetail with the bound property. It passes on SelectedPresentProperty or
 * SelectedAvatarProperty, which this class forwards without creating them.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALRERA.Utility;

namespace JALRERA.Games.UI {
	/// <summary>
	/// 悪魔からもらうプレゼントリスト行クラス
	/// </summary>
    public class HellPresentListRow : JALRERA.UI.ContentChildren<HellPresentListRow> {
        //----------------- カスタム変数 -----------------//
		[SerializeField]
		private Button _btnConctents;
		[SerializeField]
		private Image _imgBackground;
		[SerializeField]
		private Image _imgIcon;
		[SerializeField]
		private GameObject _frameValue;
		[SerializeField]
		private TextMeshProUGUI _txtValue;
		[SerializeField]
		private GameObject _frameAvatarPresented;
		/// <summary>
		/// 所持情報変更イベント
		/// </summary>
		public ReactiveProperty<PresentsRow> PresentsRowProperty;
		public ReactiveProperty<AvatarsRow> AvatarsRowProperty;
		/// <summary>
		/// アイテム投稿イベント
		/// </summary>
		public ReactiveProperty<PresentsRow> SelectedPresentProperty;
		public ReactiveProperty<AvatarsRow> SelectedAvatarProperty;
        //----------------- カスタム関数:公開 -----------------//
        /// <summary>
        /// 実態化
        /// </summary>
		public static IObservable<HellPresentListRow> CreateAsObservable(PresentsRow presentsRow) {
			// The property is created here rather than assigned a value. That has to happen before
			// Start, which checks these properties for null to decide what to subscribe.
			return CreateAsObservable().Do(row => {
				row.PresentsRowProperty = new ReactiveProperty<PresentsRow>(presentsRow);
			});
		}
        /// <summary>
		/// 実態化
		/// </summary>
		public static IObservable<HellPresentListRow> CreateAsObservable(AvatarsRow avatarsRow) {
			return CreateAsObservable().Do(row => {
				row.AvatarsRowProperty = new ReactiveProperty<AvatarsRow>(avatarsRow);
			});
		}
        /// <summary>
        /// 開始
        /// </summary>
		void Start() {
			// A selection from the list container is routed through the button's onClick, so it
			// takes the same path as a tap.
			selectedObserver.Subscribe(_ => {
				_btnConctents.onClick.Invoke();
			});
			
			_btnConctents.OnClickAsObservable()
				.Where(_ => PresentsRowProperty != null || AvatarsRowProperty != null)
				.Subscribe(_ => {
					JALRERA.Manager.SoundManager.PlaySE("Select");
					// If both properties were set, the present wins and the avatar branch is
					// skipped.
					if(PresentsRowProperty != null) {
						JALRERA.Manager.AnalyticsManager.SelectContent("プレゼント選択", PresentsRowProperty.Value.Name);
						HellPresentDetail.ShowContentsAsObservable(PresentsRowProperty)
							.Do(detail => {
								detail.SelectedPresentProperty = SelectedPresentProperty;
							})
							.Subscribe();
					} else if(AvatarsRowProperty != null) {
						JALRERA.Manager.AnalyticsManager.SelectContent("アバタープレゼント選択", AvatarsRowProperty.Value.Name);
						HellPresentDetail.ShowContentsAsObservable(AvatarsRowProperty)
							.Do(detail => {
								detail.SelectedAvatarProperty = SelectedAvatarProperty;
							})
							.Subscribe();
					}
					
				});

			if(PresentsRowProperty != null) {
				PresentsRowProperty.Subscribe(presentsRow => {
					_imgIcon.LoadingSprite("presents", presentsRow.ID);
					_imgBackground.LoadingSprite("utilities", "BgBlue");
					// The held count is read from Items by the row's ID and formatted with
					// Numbers().
					_txtValue.text = Items.GetItemCount(presentsRow.ID).Numbers();
				});
			}

			if(AvatarsRowProperty != null) {
				AvatarsRowProperty.Subscribe(avatarsRow => {
					_imgIcon.LoadingSprite("presents", avatarsRow.ID);
					_imgBackground.LoadingSprite("utilities", "BgPink");
					_txtValue.text = Items.GetItemCount(avatarsRow.ID).Numbers();
					// The frame shows when the current character's avatar data already contains
					// this avatar ID. In that case the button component is disabled, so taps on
					// the row do nothing.
					_frameAvatarPresented.SetActive(JALRERA.Games.Characters.CurrentData().AvatarData().ContainsValue(avatarsRow.ID));
					_btnConctents.enabled = !_frameAvatarPresented.activeSelf;
				});
			}
		}
	}
}
