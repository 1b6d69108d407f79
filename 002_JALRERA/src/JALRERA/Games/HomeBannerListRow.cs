/*
 * Shows one home-screen banner. When BannerData receives a non-empty value, it loads the texture
 * through the authenticated API, shows it, and uses the banner's url value to decide whether the
 * button stays clickable or the row hides itself. CreateAsObservable builds a row and pushes the
 * data with a forced notification, so it reaches the Start pipeline even when equal to the current
 * value. Clicks read the current BannerData: link_type 1 opens the url externally, and otherwise
 * category_id 1 dispatches on url. Premium banners hide once their still is released, checked both
 * at load time and when the detail panel closes.
 */
using System;
using System.Linq;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
	public class HomeBannerListRow : ContentChildren<HomeBannerListRow>
	{
		/// <summary>
		/// Values of the banner's url field, compared in both the load-time and click-time
		/// switches; string switches are case-sensitive, so SalesEvent must match exactly.
		/// </summary>
		private static class UrlType
		{
			internal const string Nothing = "nothing";
			internal const string Premium = "premium";
			internal const string Tutorial = "tutorial";
			internal const string SalesEvent = "SalesEvent";
		}

		[SerializeField] private RawImage _imgBanner;
		[SerializeField] private Button _btnBanner;

		public Button BtnBanner => _btnBanner;

		public ReactiveProperty<BannerData> BannerData = new ReactiveProperty<BannerData>();

		public static IObservable<HomeBannerListRow> CreateAsObservable(BannerData bannerData)
		{
			return ContentChildren<HomeBannerListRow>.CreateAsObservable().Do(row => { row.BannerData.SetValueAndForceNotify(bannerData); });
		}

		void Start()
		{
			// Both start disabled so nothing shows or clicks before a texture arrives; a
			// successful load enables the image, and the url switch decides the button.
			_btnBanner.enabled = _imgBanner.enabled = false;

			// Select plus Switch starts a fresh load for each new BannerData and drops the
			// previous in-flight one, so an old banner's texture cannot overwrite a newer one.
			BannerData
				.Where(data => !data.IsEmpty())
				.Select(data => ApiManager.AuthAsObservable
					.SelectMany(api => api.Resource.BannerLoadingAsObservable(data.image_path))
					.CatchIgnore((Exception exception) => { gameObject.SetActive(false); })
					.Do(texture =>
					    {
							_imgBanner.enabled = true;
	                        _imgBanner.texture = texture;
	                        switch (data.url)
	                        {
								// A "nothing" banner is display-only.
								case UrlType.Nothing:
									_btnBanner.enabled = false;
									break;
								case UrlType.Premium:
									var charaData = Characters.CurrentData();
									
									// A result of 0 means the character has no premium still for
									// this chapter, which hides the banner.
									var charaStillID = CharaStills.GetPremiumStillID(charaData.CharacterID, data.chara_level);
									
									if(charaStillID != 0)
									{
										// Already released, so there is nothing left to sell.
										if(charaData.IsPremiumReleased(charaStillID))
										{
											this._btnBanner.enabled = false;
											this.gameObject.SetActive(false);
										}
										else
										{
											//まだ到達していないチャプター
											if (charaData.ScenarioLevelsRow().Chapter == data.chara_level &&
												charaData.ScenarioLevelsRow().Ep != 10)
											{
												this._btnBanner.enabled = false;
												this.gameObject.SetActive(false);
											}
											else if (charaData.ScenarioLevelsRow().Chapter < data.chara_level)
											{
												this._btnBanner.enabled = false;
												this.gameObject.SetActive(false);
											}
											else
											{
												this._btnBanner.enabled = true;
											}
										}
									}
									else
									{
										this._btnBanner.enabled = false;
										this.gameObject.SetActive(false);
									}

									break;
								case UrlType.SalesEvent:
									_btnBanner.enabled = true;
									break;
								// SalesEvent and any unrecognised url keep the button clickable.
								default:
									_btnBanner.enabled = true;
									break;
	                        }
					    })
				).Switch().Subscribe().AddTo(this);

			_btnBanner
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					var bannerData = BannerData.Value;

					// link_type 1 is checked first, so it wins over category_id.
					if(bannerData.link_type == 1)
					{
						AnalyticsManager.SelectContent("ホームバナー", bannerData.url);

						if(!string.IsNullOrEmpty(bannerData.url))
						{
							SoundManager.PlaySE("OK");//決定音再生
							Application.OpenURL(bannerData.url);
						}
					}
					else if (bannerData.category_id == 1)//オファーデータID
					{
						AnalyticsManager.SelectContent("ホームバナー", bannerData.url);

						switch (bannerData.url)
						{
							// Tutorial only plays the sound and logs; no screen is opened here.
							case UrlType.Tutorial:
								SoundManager.PlaySE("OK");//決定音再生
								AnalyticsManager.SelectContent("バナー", "１章チュートリアル");

								break;
							case UrlType.Premium://cマスターのidデータ＝Premiumの時はPremiumを購入画面を表示
								SoundManager.PlaySE("OK");//決定音再生
								AnalyticsManager.SelectContent("ボタン", "プレミアム購入");

								var charaData = Characters.CurrentData();

								//チャプターが当てはまるスチルIDを取得
								var charaStill = CharaStills.MasterRows(charaData.CharacterID)
									.Find(row => row.Chapter == bannerData.chara_level);

								// No master row for this chapter means nothing can be shown, so
								// the banner hides.
								if (charaStill != null)
								{
									CharaPremiumDetail.ShowContentsAsObservable()
										.Subscribe(detail =>
										{
											detail
												.CharacterData.SetValueAndForceNotify(charaData);
											detail
												.CharaStillData.SetValueAndForceNotify(charaStill);
											// Rechecks the release when the detail closes, so a
											// purchase made there hides the banner at once.
											detail
												.OnCloseStart += () =>
												{
													if (charaData.IsPremiumReleased(charaStill.ID))
													{
														this._btnBanner.enabled = false;
														this.gameObject.SetActive(false);
													}
												};
										});
								}
								else
								{
									this._btnBanner.enabled = false;
									this.gameObject.SetActive(false);
								}

								break;
							case UrlType.SalesEvent://cマスターのidデータ＝SalesEventの時はイベント画面を表示			
								SoundManager.PlaySE("OK");//決定音再生
								AnalyticsManager.SelectContent("バナー", "イベント");

								// The static event ID is set before the list opens.
								CharaGraphList.eventID = bannerData.id;
								CharaGraphList.ShowingContentsAsObservable()
									.Subscribe();


								break;
						}
					}
				});
		}
	}
}
