/*
 * Drives the menu screen. It sets the sound effect and BGM toggle icons from SoundManager state,
 * shows the app version and the authenticated user ID, then wires each configured MenuListRow.
 * Reward video rows get handlers built from the item reward save data, or are deactivated when the
 * tutorial is incomplete or no save data exists, and get no click handler here. Present box rows
 * also refresh their badge every frame. All other rows route clicks through a switch on MenuType
 * that logs analytics and opens the matching panel, link or dialog, or toggles sound.
 */
using System;
using System.Collections.Generic;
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
	public class MenuList : TweenBaseObject<MenuList>
	{
		[SerializeField] private List<MenuListRow> _menuListRows;

		[SerializeField] private TextMeshProUGUI _txtVersion;
		[SerializeField] private TextMeshProUGUI _txtUserId;

		[SerializeField] private Image _imgBgm;
		[SerializeField] private List<Sprite> _imgsBgm;

		[SerializeField] private Image _imgSe;
		[SerializeField] private List<Sprite> _imgsSe;

		protected override void Start()
		{
			base.Start();

			// Each sprite list holds the "on" icon at index 0 and the "off" icon at index 1.
			_imgSe.sprite = _imgsSe[SoundManager.IsSoundOn ? 0 : 1];

			_imgBgm.sprite = _imgsBgm[SoundManager.IsBGMOn ? 0 : 1];

			_txtVersion.text = string.Format("App Version: {0}", AppData.APP_BUNDLE_VERSION);

			ApiManager.AuthAsObservable
				.Subscribe(api =>
				{
					_txtUserId.text = string.Format("UserID: {0}", api.Token.GetUid());
				});

			AnalyticsManager.ContentScreen("メニュー", "MenuList");

			// SelectMany merges every row's click stream into one subscription; the Do below runs
			// once per click.
			_menuListRows.ToObservable()
				.SelectMany(menuButton =>
				{
					// Reward rows return an empty observable, so their button clicks are not
					// handled in this switch.
					if(menuButton.IsRewardVideo)
					{
						if(TutorialManager.IsCompleted)
						{
							if(Rewards.FindSaveData(RewardID.Item).IsEmpty() == false)
							{
								//コンテンツ進行度でCanRewardHandlerを書き換える
								menuButton.RewardContents.CanRewardHandler = () =>
								{
									var rewardSave = Rewards.FindSaveData(RewardID.Item);

									return rewardSave.CanSpecialReward();
								};

								//コンテンツ進行度でRemainingTimeHanderを書き換える
								menuButton.RewardContents.RemainingTimeHander = () =>
								{
									var rewardSave = Rewards.FindSaveData(RewardID.Item);

									var remainingTime = rewardSave.RemainingTimeSpan();

									if (menuButton.RewardContents.CanRewardHandler())
									{
										remainingTime = TimeSpan.Zero;
									}
									else
									{
										// SettingTime is in minutes: the wait minus the time passed.
										remainingTime = TimeSpan.FromMinutes(rewardSave.SettingTime) - remainingTime;
									}

									// Example: SettingTime 60 and 20 minutes from
									// RemainingTimeSpan give 40 minutes; when the reward is
									// available, zero is returned.
									return remainingTime;
								};

								//リワード広告再生後の挙動を記述
								menuButton.RewardContents.ShowRewardContents = () =>
								{
									AnalyticsManager.SelectContent("ボタン", "リワード広告_ランダムアイテム");

									//これアイテムショップの詳細画面（と同じ用途）
									ItemShopDetail.ShowContentsAsObservable()
										.DoOnCompleted(() =>
										{
											AnalyticsManager.ContentScreen("ホーム", "HomeScene");
										})
										.Subscribe(detail =>
										{
											// Runs once the detail panel opens, pointing it at the
											// movie reward item.
											detail.ItemsRow = Items.FindMaster(ItemID.MovieReward);
										});

								};
							}
							else
							{
								menuButton.RewardContents.NotActive();
							}
						}
						else
						{
							menuButton.RewardContents.NotActive();
						}

						return Observable.Empty<Unit>();
					}
					else if (menuButton.IsPresentBox)
					{
						// Refreshes the badge with the present count every frame until the menu is
						// destroyed; this row still falls through and gets the click handler
						// below.
						this.UpdateAsObservable()
							.Subscribe(__ =>
							{
								menuButton.Badge.SetBadgeCount(PresentsBox.SaveDatas().Count);
							})
							.AddTo(this);
					}

					return menuButton.Button.OnClickAsObservable()
						.Do(_ =>
						{
							switch (menuButton.Type)
							{
								case MenuType.Ranking:
									AnalyticsManager.SelectContent("ボタン", "ランキング");

									CustomerRanking.ShowingContentsAsObservable()
										.Subscribe(list =>
										{
											list.CloseButtonEnable.SetValueAndForceNotify(true);
											list.OnCloseComplete += () =>
											{
												AnalyticsManager.ContentScreen("ホーム", "MenuList");
											};
										});

									break;
								case MenuType.ItemBox:
									AnalyticsManager.SelectContent("ボタン", "アイテムボックス");

									ItemBoxList.ShowingContentsAsObservable()
										.Subscribe(list =>
										{
											list.CloseButtonEnable.SetValueAndForceNotify(true);
											list.OnCloseComplete += () =>
											{
												AnalyticsManager.ContentScreen("ホーム", "HomeScene");
											};
										});
									break;
								case MenuType.PresentBox:
									AnalyticsManager.SelectContent("ボタン", "プレゼントボックス");

									PresentBox.ShowingContentsAsObservable()
										.Subscribe(list =>
										{
											list.CloseButtonEnable.SetValueAndForceNotify(true);
											list.OnCloseComplete += () =>
											{
												AnalyticsManager.ContentScreen("ホーム", "HomeScene");
											};
										});

									break;
								case MenuType.RewardVideo:
									break;
								case MenuType.OfficalTwetter:
									AnalyticsManager.SelectContent("ボタン", "公式Tweeter");
									SoundManager.PlaySE("OK");
									SystemManager.OpenTwitter(AppData.SCHEME_TWITTER);
									break;
								case MenuType.NameChange:
									Dialog.OpenAsObservable(Dialog.Style.None)
									.Subscribe(dialog =>
									{
										dialog.TitleText = "Rename".ReturnTextKey();
										// Opened with no style and then switched to an input
										// field, prefilled with the current name.
										dialog.DialogStyle = DialogStyle.InputField;
										dialog.InputFieldText = Database.Instance.SaveData.BaseData.Name;
										dialog.OnComplete = text =>
										{
											AnalyticsManager.SelectContent("ボタン", "名前変更");
											SoundManager.PlaySE("OK");
                                            //名前を変更する
											if (Database.Instance.SaveData.ChangeName(text as string))
											{
												ApiManager.AuthAsObservable
													.SelectMany(api => api.User.SaveUserDataAsObservable())
													.DoOnCompleted(() =>
													{
														Dialog.Open(DialogStyle.OK, "ChangeNameMessage".ReturnTextKeyFormat(Database.Instance.SaveData.BaseData.Name));
													})
													.Subscribe();
											}
										};
									});
									break;
								case MenuType.ToggleSoundSE:
									SoundManager.PlaySE("OK");
									// The icon is re-read from SoundManager after switching, so it
									// shows the actual new state.
									SoundManager.SwitchSound();

									_imgSe.sprite = _imgsSe[SoundManager.IsSoundOn ? 0 : 1];
									break;
								case MenuType.ToggleSoundBGM:
									SoundManager.PlaySE("OK");
									SoundManager.SwitchBGM();

									_imgBgm.sprite = _imgsBgm[SoundManager.IsBGMOn ? 0 : 1];

									// Restarts or stops the BGM to match the new flag.
									if(SoundManager.IsBGMOn)
									{
										SoundManager.ReStartBGM();
									}
									else
									{
										SoundManager.StopBGM();
									}

									break;
								case MenuType.Notice:
									AnalyticsManager.SelectContent("ボタン", "お知らせ");
									SoundManager.PlaySE("OK");
									SystemManager.ShowInformation(() => { });
									break;
								case MenuType.HowToUse:
									AnalyticsManager.SelectContent("ボタン", "使い方");
									SoundManager.PlaySE("OK");
									Application.OpenURL(AppData.URL_APP_HOWTOUSE);
									break;
								case MenuType.ContuctUs:
									AnalyticsManager.SelectContent("ボタン", "お問合わせ");
									SoundManager.PlaySE("OK");
									SystemManager.SendMail(string.Empty);
									break;
								case MenuType.Terms:
									AnalyticsManager.SelectContent("ボタン", "利用規約");
									SoundManager.PlaySE("OK");
									TermsListPanel.ShowContentsAsObservable()
										.Subscribe();
									break;
								case MenuType.SQ:
									AnalyticsManager.SelectContent("ボタン", "開発者情報");
									SoundManager.PlaySE("OK");
									Application.OpenURL(AppData.URL_APP_DEVELOPER);
									break;
								case MenuType.BackUp:
									AnalyticsManager.SelectContent("ボタン", "バックアップ");

									SoundManager.PlaySE("OK");

									// The backup panel logs its own screen when it opens and logs
									// the settings screen again when it closes.
									DeviceChangePanel.ShowContentsAsObservable()
										.Subscribe(panel => 
										{
											AnalyticsManager.ContentScreen("機種変更:バックアップ", "DeviceChangePanel");

											panel.OnCloseComplete += () =>
											{
												AnalyticsManager.ContentScreen("設定", "OptionScene");
											};
										});
									break;
							}
						});
				})
				.Subscribe();
		}
	}
}
