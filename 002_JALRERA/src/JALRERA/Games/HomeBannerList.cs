/*
 * Runs a paged banner carousel on the home screen. Two factories fetch banners, either for a
 * character's current chapter or for a sale event, create the list and show it only when the
 * banners outnumber the premium banners kept by a still filter. Otherwise they dismiss it and end
 * the caller's sequence. In Start, one shared index drives the Prev/Next buttons, the scroll
 * position and the content button. A one-second poll advances the index after four idle seconds,
 * and each new data value rebuilds the rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using JALRERA.Utility;
using JALRERA.UI;
using JALRERA.Manager;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace JALRERA {
	namespace Games {
		/// <summary>
		/// Home banner list.
		/// </summary>
		public class HomeBannerList : BaseListContents<HomeBannerList> {
			/// <summary>
			/// Factories set this with force-notify, so assigning the same data again still
			/// rebuilds the rows.
			/// </summary>
			readonly ReactiveProperty<BannersData> _bannersData = new ReactiveProperty<BannersData>();

			[SerializeField]
			Button _btnContents;

			[SerializeField]
			Button _btnPrev;

			[SerializeField]
			Button _btnNext;

			public static IObservable<HomeBannerList> ShowContentsAsObservable(Transform parent, UserCharaDataRow charaDataRow) {
				return Observable.Create<HomeBannerList>(observer => {
					return ApiManager.AuthAsObservable.SelectMany(api => api.Resource.CharacterBannersAsObservable(charaDataRow.CharacterID, charaDataRow.ScenarioLevelsRow().Chapter))
						.SelectMany(bannersData => {
							return CreateAsObservable().Do(contents => {
								if(0 < bannersData.banners.Count) {
									var premiumList = bannersData.banners.FindAll(data => data.url.Equals("premium"));
									var charaData = Characters.CurrentData();

									// BannerMasterData上で未開示のスチルは除く
									premiumList = premiumList.FindAll(data => {
										var stillId = CharaStills.GetPremiumStillID(charaData.CharacterID, data.chara_level);

										// BannerMasterDataにスチル登録されているかどうか
										if(0 != stillId) {
											// 開放済みのスチルか
											if(charaData.IsPremiumReleased(stillId)) {
												return true;
											}

											// 現在ストーリーの章、エピソードがスチル開放チャプター、第何話かを判別
											if(charaData.ScenarioLevelsRow().Chapter == data.chara_level) {
												if(charaData.ScenarioLevelsRow().Ep != 10) {
													return true;
												}
											} else if(charaData.ScenarioLevelsRow().Chapter < data.chara_level) {
												return true;
											}

											return false;
										}

										return true;
									});

									// With 3 banners and 2 premium banners kept the difference is
									// 1, so the list is shown with every fetched banner, not just
									// the filtered ones.
									if(0 < bannersData.banners.Count - premiumList.Count) {
										contents.Show();
										contents.SetParent(parent);
										contents._bannersData.SetValueAndForceNotify(bannersData);
										return;
									}
								}

								contents.Dismiss();
								observer.OnCompleted();
							});
						})
						.Subscribe(observer)
					;
				});
			}

			public static IObservable<HomeBannerList> ShowEventContentsAsObservable(Transform parent, int eventId) {
				return Observable.Create<HomeBannerList>(observer => {
					return ApiManager.AuthAsObservable.SelectMany(api => api.Resource.SaleEventBannersAsObservable(eventId))
						.SelectMany(bannersData => {
							return CreateAsObservable().Do(contents => {
								if(0 < bannersData.banners.Count) {
									var premiumList = bannersData.banners.FindAll(data => data.url.Equals("premium"));
									var charaData = Characters.CurrentData();

									// BannerMasterData上で未開示のスチルは除く
									premiumList = premiumList.FindAll(data => {
										var stillId = CharaStills.GetPremiumStillID(charaData.CharacterID, data.chara_level);

										// BannerMasterDataにスチル登録されているかどうか
										if(0 != stillId) {
											// 開放済みのスチルか
											if(charaData.IsPremiumReleased(stillId)) {
												return true;
											}

											// 現在ストーリーの章、エピソードがスチル開放チャプター、第何話かを判別
											if(charaData.ScenarioLevelsRow().Chapter == data.chara_level) {
												if(charaData.ScenarioLevelsRow().Ep != 10) {
													return true;
												}
											} else if(charaData.ScenarioLevelsRow().Chapter < data.chara_level) {
												return true;
											}

											return false;
										}

										return true;
									});

									if(0 < bannersData.banners.Count - premiumList.Count) {
										contents.Show();
										contents.SetParent(parent);
										contents._bannersData.SetValueAndForceNotify(bannersData);
									} else {
										contents.Dismiss();
										observer.OnCompleted();
									}
								} else {
									contents.Dismiss();
									// For events an empty banner list is reported as an error
									// rather than a plain completion.
									observer.OnError(new Exception("Not enough banners"));
								}
							});
						})
						.Subscribe(observer)
					;
				});
			}
			
			protected override void Start() {
				base.Start();

				// The list is visible only on the Home and HellEntrance menus.
				UIManager.MenuIndexProperty.Subscribe(menu => {
					switch(menu){
						case UIManager.Menu.Home:
						case UIManager.Menu.HellEntrance:
							gameObject.SetActive(true);
							break;
						default:
							gameObject.SetActive(false);
							break;
					}
				}).AddTo(this);

				var bunnerIndex = new IntReactiveProperty(0);
				// A value of -1 means no row has been measured yet, and the first row's preferred
				// width becomes the page width.
				var contentsWidth = -1f;
				var refreshTimer = DateTime.MinValue;
				var homeBannerListRows = new List<HomeBannerListRow>();
				IDisposable disporsable = null;

				// 自動切替機能
				Observable.Interval(TimeSpan.FromSeconds(1))
					.Select(_ => Scheduler.DefaultSchedulers.TimeBasedOperations.Now.LocalDateTime)
					.Subscribe(now => {
						// Any index change resets refreshTimer, so pages advance only after four
						// seconds without one. On the last page Next is hidden, so the poll wraps
						// back to page 0 through Prev's visibility.
						if(refreshTimer.AddSeconds(4).CompareTo(now) < 0) {
							refreshTimer = now;

							if(_btnNext.isActiveAndEnabled) {
								_btnNext.onClick.Invoke();
							} else if(_btnPrev.isActiveAndEnabled) {
								bunnerIndex.SetValueAndForceNotify(0);
							}
						}
					})
					.AddTo(this)
				;

				// Pairwise emits only from the second value on, and force-notify lets repeated
				// values through.
				bunnerIndex.Pairwise()
					.Where(_ => _bannersData.Value != null)
					.Subscribe(index => {
						refreshTimer = Scheduler.DefaultSchedulers.TimeBasedOperations.Now.LocalDateTime;

						// 最後のバナー
						if(index.Current + 1 == _bannersData.Value.banners.Count) {
							_btnPrev.gameObject.SetActive(_bannersData.Value.banners.Count > 1);
							_btnNext.gameObject.SetActive(false);
						// 最初のバナー
						} else if(index.Current <= 0) {
							_btnPrev.gameObject.SetActive(false);
							_btnNext.gameObject.SetActive(_bannersData.Value.banners.Count > 1);
						// 通常時のバナー
						} else {
							_btnPrev.gameObject.SetActive(_bannersData.Value.banners.Count > 1);
							_btnNext.gameObject.SetActive(_bannersData.Value.banners.Count > 1);
						}

						// Any pending snap is cancelled so that only the latest index snaps.
						if(disporsable != null) {
							disporsable.Dispose();
							disporsable = null;
						}

						disporsable = Observable.Timer(TimeSpan.FromSeconds(.5f))
							.DoOnCompleted(() => {
								_scrollRect.velocity = Vector2.zero;
								// After 0.5 s the scroll stops and the content snaps to page width
								// × index.
								_rectContentsParent.anchoredPosition = Vector2.right * contentsWidth * index.Current;
							})
							.Subscribe()
							.AddTo(this)
						;

						// Returning to page 0 pushes left by 1950 × the previous index, so 2 → 0
						// gives 3900. Other moves push right by 1900 per step.
						_scrollRect.velocity += (index.Current == 0 ? (Vector2.left * 1950f * index.Previous) : (Vector2.right * 1900f * (index.Current - index.Previous)));
					})
					.AddTo(this)
				;
				
				_bannersData.Where(data => data != null).Subscribe(data => {
					homeBannerListRows.Clear();
					_rectContentsParent.RemoveChildrens();

					data.banners.ToObservable(Scheduler.DefaultSchedulers.Iteration)
						.SelectMany(HomeBannerListRow.CreateAsObservable)
						.Subscribe(row => {
							homeBannerListRows.Add(row);
							row.SetParent(_rectContentsParent);

							// レイアウト幅の取得
							if(contentsWidth == -1) {
								contentsWidth = row.GetComponent<LayoutElement>().preferredWidth;
							}
						})
					;
					
					// After a rebuild the index resets to 0, or to -1 when there are no banners.
					bunnerIndex.SetValueAndForceNotify(data.banners.Count > 0 ? 0 : -1);
				});

				_btnContents.OnClickAsObservable()
					.Where(_ => homeBannerListRows.Count > 0)
					.Subscribe(_ => {
						// The click is forwarded to the current row's own banner button.
						homeBannerListRows[bunnerIndex.Value].BtnBanner.onClick.Invoke();
					})
					;

				// The index has no bounds check of its own and relies on the end buttons being
				// hidden.
				_btnPrev.OnClickAsObservable().Subscribe(_ => bunnerIndex.SetValueAndForceNotify(bunnerIndex.Value-1));
				_btnNext.OnClickAsObservable().Subscribe(_ => bunnerIndex.SetValueAndForceNotify(bunnerIndex.Value+1));
			}
			
			/// <summary>
			/// Shows the animation.
			/// </summary>
			protected override void ShowAnimation() {
				// The list slides in from a local x offset of -1500 after 0.6 s, overshooting
				// slightly on arrival.
				iTween.MoveFrom(_animationContents, iTween.Hash(
					"x", -1500, "easetype", iTween.EaseType.easeOutBack, "delay", 0.6f, "time", 0.6f, "islocal", true
				));
			}
		}
	}
}
