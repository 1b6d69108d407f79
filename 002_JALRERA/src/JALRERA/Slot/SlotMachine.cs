/*
 * Connects the slot screen's buttons, reels and controller state through UniRx subscriptions that
 * are set up once in Start. The start button moves the controller to StartWait. Each stop button
 * halts the reel at its index with a rising push order, and reel state changes fill the stopped
 * patterns and step the machine through FirstStoped to AllStoped. The machine-state subscription
 * decides which buttons are usable. At AllStoped it also chooses between continuing, leaving, or
 * offering a reward video. Auto play keeps clicking the easy-play button, and every path here that
 * loads the Home scene first completes PayOffAsObservable and deletes internal game data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrimeFramework;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
namespace JALRERA.Slot
{
	public class SlotMachine : MonoBehaviour
	{
		[SerializeField]
		private SlotMachineController _controller;

		[Header("SlotBase")]
		[SerializeField]
		private List<SlotReel> _slotReels;

		[SerializeField]
		private Button _btnEasyPlay;

		[SerializeField]
		private Button _btnStart;

		[SerializeField]
		private TMPro.TextMeshProUGUI _txtStart;

		[SerializeField]
		private List<Button> _btnStops;

		[Header("Contents")]
		[SerializeField]
		private Button _btnFinish;

		[SerializeField]
		private TMPro.TextMeshProUGUI _txtFinish;

		[SerializeField]
		private Button _btnInfo;

		[SerializeField]
		private Button _btnAuto;

		[SerializeField]
		private TMPro.TextMeshProUGUI _txtAuto;

		[Header("Debug")]
		[SerializeField]
		private SlotDebugPanel _debugPanelPrefab;

		/// <summary>
		/// Set to -1 on each start press and pre-incremented on each stop press. The first reel
		/// stopped gets order 0, the second 1 and the third 2, whichever reel it is.
		/// </summary>
		private int _btnPushOrder;

		private SlotMachineController Controller
		{
			// If nothing was assigned in the inspector, searches the scene for the controller and
			// caches it in the field.
			get { return _controller ?? (_controller = FindObjectOfType<SlotMachineController>()); }
		}

		/// <summary>
		/// Runs the same listeners as pressing the finish button, including analytics, sound,
		/// pay-off and the return to Home.
		/// </summary>
		public void Finish()
		{
			_btnFinish.onClick.Invoke();
		}

		public void Start()
		{
			_txtStart.SetTextKey("SlotStart");
			_txtFinish.SetTextKey("Back");
			_txtAuto.SetTextKey("Auto");

			_btnStart
				.OnClickAsObservable()
				.Subscribe(_ => {
					// Resets the stop order for the new spin. The controller reacts to StartWait
					// by running the lottery and raising Start one frame later.
					_btnPushOrder = -1;
					Controller.MachineStateProperty.SetValueAndForceNotify(MachineState.StartWait);
				});

			// Merges the clicks of all stop buttons into one stream. A click disables its button,
			// so each reel can be stopped once per spin. This relies on _btnStops and _slotReels
			// having the same order and length.
			_btnStops
				.ToObservable()
				.SelectMany(button => {
					return button
						.OnClickAsObservable()
						.Do(_ => {
							button.interactable = false;
							_slotReels[_btnStops.IndexOf(button)]
								.Stop(++_btnPushOrder);
						});
				})
				.Subscribe();

			_btnEasyPlay
				.OnClickAsObservable()
				.Subscribe(_ => {
					// In Wait this presses start if it is usable. During a spin it presses the
					// first still-interactable stop button in list order, so repeated presses stop
					// reels in list order. Other states only trigger the cooldown below.
					switch (Controller.State)
					{
						case MachineState.Wait:
							if (_btnStart.interactable)
							{
								_btnStart.onClick.Invoke();
							}
							break;
						case MachineState.Rolling:
						case MachineState.FirstStoped:
						case MachineState.SeccondStoped:
						case MachineState.ThirdStoped:
							var button = _btnStops.Find(b => b.interactable);
							if (button != null)
							{
								button.onClick.Invoke();
							}
							break;
					}

					// 連打防止
					_btnEasyPlay.interactable = false;
					// The button comes back after 0.25 seconds.
					Observable
						.Timer(TimeSpan.FromSeconds(0.25f))
						.DoOnCompleted(() => {
							_btnEasyPlay.interactable = true;
						})
						.Subscribe();
				});

			_slotReels
				.ToObservable()
				.SelectMany(reel => reel.StateProperty
					.Skip(1))
				.Subscribe(state => {
					switch (state)
					{
						case SlotReel.State.TakeStop:
							// Rebuilds the whole pattern list from every reel now waiting to stop,
							// replacing what the controller held.
							var waitStopedReels = _slotReels
								.FindAll(r => r.IsWaitStop);

							Controller.StoppedPatterns
								= waitStopedReels
									.Select(reel => reel.StopedPattern)
									.ToList();

							break;
						case SlotReel.State.Stoped:

							// Maps the number of stopped reels to a stage. On the third,
							// ThirdStoped and then AllStoped are notified back to back. Any other
							// count, such as 0 or 4, changes nothing.
							switch (_slotReels.Count(r => r.IsStoped))
							{
								case 1:
									Controller.MachineStateProperty.SetValueAndForceNotify(MachineState.FirstStoped);
									break;
								case 2:
									Controller.MachineStateProperty.SetValueAndForceNotify(MachineState.SeccondStoped);
									break;
								case 3:
									Controller.MachineStateProperty.SetValueAndForceNotify(MachineState.ThirdStoped);
									Controller.MachineStateProperty.SetValueAndForceNotify(MachineState.AllStoped);
									break;
							}

							break;
					}
				});

			_btnInfo
				.OnClickAsObservable()
				.Subscribe(_ => {
					AnalyticsManager.SelectContent("ボタン", "スロットヘルプ");
					SoundManager.PlaySE("OK");
					// Shows the score panel for the current grade, parented under this object.
					SlotScorePanel
						.ShowContentsAsObservable(Controller.Settings.Grade, this.transform)
						.Subscribe();
				});

			_btnFinish
				.OnClickAsObservable()
				.Subscribe(_ => {
					AnalyticsManager.SelectContent("ボタン", "スロット終了");
					SoundManager.PlaySE("Cancel");
					PayOffAsObservable()
						.DoOnCompleted(() => {
							InternalGameData.DeleteInternalData();
							if (TutorialManager.IsCompleted)
							{
								UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home);
							}
							UIManager
								.CleanLoadSceneAsObservable("Home")
								.DoOnCompleted(() => {
									UIManager.Footer.gameObject.SetActive(true);
								})
								.Subscribe();

						})
						.Subscribe();

				});

			_btnAuto
				.OnClickAsObservable()
				.Subscribe(_ => {
					AnalyticsManager.SelectContent("ボタン", "オートプレイ");
					SoundManager.PlaySE("OK");

					// Opens the item detail panel for the auto-play item. Auto play starts only
					// when the item-use stream completes, not on each value it emits.
					TweenBaseObject<ItemDetail>
						.ShowContentsAsObservable()
						.SelectMany(itemDetail => {
							itemDetail.ItemsRow.SetValueAndForceNotify(Items.FindMaster(ItemID.SlotAutoPlay));
							return itemDetail.OnUseItemObservable;
						})
						.DoOnCompleted(() => {
							Controller.Settings.StartAutoPlay();
						})
						.Subscribe();
				});

			// A ReactiveProperty emits its current value on subscription, so the buttons are set
			// for whatever state exists when Start runs.
			Controller.MachineStateProperty
				.Subscribe(state => {
					switch (state)
					{
						case MachineState.Initialize:
							_btnStart.interactable
								= _btnFinish.interactable
								= _btnInfo.interactable
								= _btnAuto.interactable
								= false;
							// Stop buttons are disabled along with everything else until
							// initialization finishes.
							_btnStops
								.ToObservable()
								.Do(button => {
									button.interactable = false;
								})
								.Subscribe();
							break;
						case MachineState.Initialized:
							_btnStart.interactable = true;
							// Finish, info and auto open only once the tutorial is completed.
							_btnFinish.interactable
								= _btnInfo.interactable
								= _btnAuto.interactable
								= TutorialManager.IsCompleted;

							// In debug builds a new debug panel is created each time Initialized
							// is reached.
							if (AppSettings.IsDebugBuild)
							{
								Instantiate(_debugPanelPrefab, this.transform);
							}
							break;

						case MachineState.Start:
							// Only the stop buttons are usable while the reels spin.
							Controller.Settings.Play();
							_btnStart.interactable
								= _btnInfo.interactable
								= _btnAuto.interactable
								= _btnFinish.interactable
								= false;
							_btnStops
								.ToObservable()
								.Do(button => {
									button.interactable = true;
								})
								.Subscribe();
							break;
						case MachineState.AllStoped:
							// Finish, auto and info stay off during auto play or before the
							// tutorial is completed.
							bool isAuto = Controller.Settings.IsAuto;

							_btnStart.interactable = true;
							_btnFinish.interactable
								= !Controller.Settings.IsAuto
									&& TutorialManager.IsCompleted;
							_btnStops.ForEach(button => {
								button.interactable = false;
							});

							_btnAuto.interactable
								= !isAuto
									&& TutorialManager.IsCompleted;

							_btnInfo.interactable
								= !isAuto
									&& TutorialManager.IsCompleted;

							Controller.Settings.PlayTemporarilySaved();

							// With no spirit left, the player can only leave.
							if (Controller.Settings.IsEmptySpirit)
							{
								_btnFinish.interactable = true;
								_btnStart.interactable = false;
							}
							else if (Controller.Settings.IsBegginerLimmitOver)
							{
								_btnFinish.interactable = true;
								_btnStart.interactable = false;
								ApiManager
									.AuthAsObservable
									.SelectMany(api => api.Reward.CheckPlayBackAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.SlotPlayBack))
									.DoOnError(exception => {
										_btnFinish.interactable = true;
										Dialog
											.OpenAsObservable(Dialog.Style.Confirm)
											.Subscribe(dialog => {
												dialog.TitleText = "BattleEnd".ReturnTextKey();
												dialog
													.YesButtonOnClickAsObservable()
													.Subscribe(__ => {
														AnalyticsManager.SelectContent("ボタン", "スロット終了");
														SoundManager.PlaySE("Cancel");
														PayOffAsObservable()
															.DoOnCompleted(() => {
																InternalGameData.DeleteInternalData();
																UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home);
																UIManager
																	.CleanLoadSceneAsObservable("Home")
																	.DoOnCompleted(() => {
																		UIManager.Footer.gameObject.SetActive(true);
																	})
																	.Subscribe();
															})
															.Subscribe();
													});
											});
									})
									.DoOnCompleted(() => {
										// No pays off and returns Home. Yes pays off and deletes
										// data before the video ad plays.
										Dialog
											.OpenAsObservable(Dialog.Style.PlayRewardMovie)
											.Subscribe(dialog => {
												dialog
													.NoButtonOnClickAsObservable()
													.Subscribe(__ => {
														AnalyticsManager.SelectContent("ボタン", "スロット終了");
														SoundManager.PlaySE("Cancel");
														PayOffAsObservable()
															.DoOnCompleted(() => {
																InternalGameData.DeleteInternalData();
																UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home);
																UIManager
																	.CleanLoadSceneAsObservable("Home")
																	.DoOnCompleted(() => {
																		UIManager.Footer.gameObject.SetActive(true);
																	})
																	.Subscribe();
															})
															.Subscribe();
													});
												dialog
													.YesButtonOnClickAsObservable()
													.Subscribe(__ => {
														PayOffAsObservable()
															.DoOnCompleted(() => {
																InternalGameData.DeleteInternalData();
																//動画広告再生
																AdManager.ShowMovieAd(AdNetwork.Lottery, null, reward => {
																	// A granted reward asks the server for the playback
																	// present. On success, auto play is switched off
																	// until the player confirms. Confirming restores
																	// auto play from UseAutoPlay, locks finish, reopens
																	// start and returns to Wait.
																	if (reward)
																	{

																		ApiManager
																			.AuthAsObservable
																			.SelectMany(api => api.Reward.PlayBackPresentAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.SlotPlayBack))
																			.DoOnError(exception => {
																				_btnFinish.interactable = true;
																			})
																			.DoOnCompleted(() => {
																				AnalyticsManager.SelectContent("リワード広告", "スロット100回転追加");
																				Controller.Settings.IsAuto = false;
																				Dialog
																					.OpenAsObservable(Dialog.Style.Confirm)
																					.Subscribe(resultDialog => {
																						resultDialog.TitleText = "AddGames".ReturnTextKey();
																						resultDialog
																							.YesButtonOnClickAsObservable()
																							.Subscribe(___ => {
																								Controller.Settings.IsAuto = Controller.Settings.UseAutoPlay;
																								_btnFinish.interactable = false;
																								_btnStart.interactable = true;
																								Controller.MachineStateProperty.SetValueAndForceNotify(MachineState.Wait);
																							});
																					});
																			})
																			.Subscribe();

																	}
																	else
																	{
																		// Without a reward only an error dialog opens, and
																		// finish stays usable while start stays locked.
																		Dialog
																			.OpenAsObservable(Dialog.Style.RewardMovieError)
																			.Subscribe();
																	}
																});
															})
															.Subscribe();
													});

											});
									})
									.Subscribe();
							}
							else if (!Controller.Settings.IsBegginer)
							{
								// A non-beginner who has reached IsHarfRotated keeps playing. The
								// pay-off is saved, data is deleted, the soul stone is reset, and
								// an interstitial may be shown with auto play paused until its
								// callback resumes it.
								if (Controller.Settings.IsHarfRotated)
								{
									_btnStart.interactable = true;
									_btnFinish.interactable = !Controller.Settings.IsAuto && TutorialManager.IsCompleted;
									_btnInfo.interactable
										= _btnAuto.interactable
											= TutorialManager.IsCompleted;

									_btnStops.ForEach(button => {
										button.interactable = false;
									});

									PayOffAsObservable()
										.DoOnCompleted(() => {
											InternalGameData.DeleteInternalData();
											Controller.Settings.ResetSoulStone();

											if (!Controller.Settings.IsBegginer && AdManager.CanShowInterstialAd)
											{
												Controller.Settings.PauseAutoPlay();
												//ここで広告を挟みたい
												AdManager.ShowIntersAd(AdNetwork.Lottery, "slot", Controller.Settings.ResumeAutoPlay);
											}
										})
										.Subscribe();
								}
								else
								{
									// Here finish depends only on the tutorial, even during auto
									// play.
									_btnFinish.interactable = TutorialManager.IsCompleted;
									_btnStart.interactable = true;
								}
							}

							break;
					}
				});

			// Only this subscription is tied to this component's lifetime through AddTo.
			AutoPlayAsObservable()
				.Subscribe()
				.AddTo(this);
		}

		private IObservable<Unit> AutoPlayAsObservable()
		{
			// Every 0.25 seconds while IsAuto is set, auto play clicks easy play, which starts a
			// spin or stops the next reel.
			return Observable
				.Interval(TimeSpan.FromSeconds(0.25))
				.Where(_ => Controller.Settings.IsAuto)
				.Do(_ => {
					_btnEasyPlay.onClick.Invoke();
				})
				.AsUnitObservable();
		}

		/// <summary>
		/// Emits no values and only completes. Each subscription starts a new save. On any
		/// exception it shows the network error dialog, and once that dialog's stream completes it
		/// calls itself again, repeating until a save succeeds.
		/// </summary>
		private IObservable<Unit> PayOffAsObservable()
		{
			return Observable
				.Create<Unit>(
					observer => {
						return Controller.Settings.SavePayOffAsObservable()
							.AsUnitObservable()
							.Catch((Exception ex) => {
								return Dialog
									.OpenAsObservable(Dialog.Style.NetworkConnectionError)
									.AsUnitObservable()
									.Concat(PayOffAsObservable());
							})
							.DoOnCompleted(observer.OnCompleted)
							.Subscribe();
					});
		}
	}
}
