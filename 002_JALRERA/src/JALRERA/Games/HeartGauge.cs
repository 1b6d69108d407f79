/*
 * Shows a character's affection progress as a point gauge, a love gauge, a "chapter - episode"
 * story label and a heart lamp. Start redraws all of these whenever a non-null row is assigned to
 * CharacterDataProperty. GaugeUpdateAsObservable replays both gauges from their stored values, and
 * GetGaugeValuesAsObservable animates newly gained amounts. Both turn off UI input, run per-gauge
 * animations side by side through AnimatePointGaugeAsObservable, and then restore input and
 * recompute the lamp. Each gauge animation finishes only when its animator has returned to an idle
 * state and its 60-tick fill timer has run out.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UniRx;
using UniRx.Triggers;

using JALRERA;
using JALRERA.Utility;
using JALRERA.UI;
using JALRERA.Utility.Components;

using TMPro;

namespace JALRERA {
	namespace Games {
		/// <summary>
		/// HeartGauge.
		/// </summary>
		public class HeartGauge : ContentChildren<HeartGauge> {
			/// <summary>
			/// The animation methods read Value directly, so a row must be assigned here before
			/// calling them.
			/// </summary>
			public ReactiveProperty<UserCharaDataRow> CharacterDataProperty = new ReactiveProperty<UserCharaDataRow>();

			[Header("Story")]
			[SerializeField]
			TextMeshProUGUI _txtStoryValue;
			[SerializeField]
			Image _imgHeartLampFull;

			[Header("Point")]
			[SerializeField]
			Animator _animatorPoint;
			[SerializeField]
			Image _imgPointGauge;
			[SerializeField]
			TextMeshProUGUI _txtPointValue;

			[Header("Love")]
			[SerializeField]
			Animator _animatorLove;
			[SerializeField]
			Image _imgLoveGauge;
			[SerializeField]
			TextMeshProUGUI _txtLoveValue;

			void Start() {
				_imgHeartLampFull.enabled = false;

				CharacterDataProperty
					.Where(a => a != null)
					.Subscribe(castData => {
						if(castData.IsLevelMax()) {
							_txtStoryValue.text = "Complete!!";
							_imgHeartLampFull.enabled = true;
							// The point gauge fills rightward through anchorMax.x, while the love
							// gauge fills leftward by lowering anchorMin.x, so zero on the love
							// gauge means full.
							_imgPointGauge.rectTransform.anchorMax = Vector2.one;
							_imgLoveGauge.rectTransform.anchorMin = Vector2.zero;
							_txtLoveValue.text = "MAX";
							_txtPointValue.text = "MAX";
							_animatorPoint.SetBool("IsOver", true);
							_animatorLove.SetBool("IsOver", true);
						} else {
							// In the first scenario chapter the gauges and lamp are left untouched
							// and only the story label is refreshed.
							if(!castData.IsScenarioFirstChapter()) {
								var favorability = castData.FavorabilityData();
								SetGaugeValues(true, favorability.Money.Percentage());
								SetGaugeValues(false, favorability.Love.Percentage());
								_imgHeartLampFull.enabled = castData.CanLevelUP();
							}

							UpdateStoryValues();
						}
					})
					.AddTo(this)
				;
			}

			/// <summary>
			/// Animates both gauges from their current values.
			/// </summary>
			public IObservable<Unit> GaugeUpdateAsObservable() {
				// Input is disabled as soon as this is called, not on subscription, and it is
				// re-enabled only inside the completion handler.
				JALRERA.Manager.UIManager.EventSystemEnable = false;

				return Observable.Create<Unit>(observer => {
					return Observable.WhenAll(
						AnimateMoneyGaugeAsObservable(),
						AnimateLoveGaugeAsObservable()
					).Subscribe(_ => {
						JALRERA.Manager.UIManager.EventSystemEnable = true;

						_imgHeartLampFull.enabled = CharacterDataProperty.Value.CanLevelUP() || CharacterDataProperty.Value.IsLevelMax();
						observer.OnNext(Unit.Default);
						observer.OnCompleted();
					});
				});
			}

			/// <summary>
			/// Adds the gained values and animates the gauges.
			/// </summary>
			/// <param name="point">Point.</param>
			/// <param name="love">Love.</param>
			public IObservable<Unit> GetGaugeValuesAsObservable(int point = -1, int love = -1) {
				// A negative argument skips that gauge, but zero still plays the "Get" animation.
				JALRERA.Manager.UIManager.EventSystemEnable = false;
				var observables = new List<IObservable<Unit>>();

				if(0 <= point) {
					// The animation is built before the gain is added to the row, so its interval
					// is computed from the value before the gain.
					observables.Add(AnimateMoneyGaugeAsObservable(point, false));
					CharacterDataProperty.Value.Point += point;
				}
				
				if(0 <= love) {
					observables.Add(AnimateLoveGaugeAsObservable(love, false));
					CharacterDataProperty.Value.Love += love;
				}
				
				return Observable.Create<Unit>(observer => {
					return Observable.WhenAll(observables).DoOnCompleted(() => {
						_imgHeartLampFull.enabled = CharacterDataProperty.Value.CanLevelUP() || CharacterDataProperty.Value.IsLevelMax();
						JALRERA.Manager.UIManager.EventSystemEnable = true;
					}).Subscribe(observer);
				});
			}

			/// <summary>
			/// Animates the point gauge as observable.
			/// </summary>
			/// <returns>The point gauge as observable.</returns>
			/// <param name="isMoney">Is money.</param>
			/// <param name="addPoint">Add point.</param>
			/// <param name="isStart">Is start.</param>
			IObservable<Unit> AnimatePointGaugeAsObservable(bool isMoney, int addPoint = 0, bool isStart = true) {
				var animator = isMoney ? _animatorPoint : _animatorLove;
				var pointData = isMoney ? CharacterDataProperty.Value.FavorabilityData().Money : CharacterDataProperty.Value.FavorabilityData().Love;

				// A replay with nothing stored returns an empty sequence right away, so no timer
				// or state watcher is started.
				if(isStart) {
					if(0 < pointData.Current) {
						animator.SetTrigger("Start");
					} else {
						return Observable.Empty<Unit>();
					}
				} else {
					animator.SetTrigger("Get");
				}

				// This is the total distance the fill advances across the 60 timer ticks.
				var intervalPoint = pointData.Interval(addPoint);

				// アニメーションとゲージのアニメーションが完了してから待てる機能
				var isAnimated = true;
				// Both flags start true, and the result emits only after the animator watcher and
				// the timer have each cleared theirs.
				var isGaugeAnimated = true;

				// ゲージを増やした後、好感度UPアニメーションに移行したらゲージが増えなくなるのを防ぐ
				// ステートマシンの任意のステート進入完了を監視する
				// OnStateEnterObservable生成コードはStateMachineObservalbes.cs
				var animeDisposable = animator.GetBehaviour<StateMachineObservalbes>().OnStateEnterObservable
					.Throttle(TimeSpan.FromSeconds(0.1f))
					.Subscribe(stateInfo => {
						// The throttle means that only the last state entered within 0.1 s counts.
						// Reaching the shared idle state or this gauge's own idle state counts as
						// done, and any other state marks the animator as still busy.
						if(stateInfo.IsName("Base Layer.Normal")) {
							animator.ResetTrigger("Start");
							isAnimated = false;
						} else if(stateInfo.IsName(isMoney ? "Base Layer.Normal_Point" : "Base Layer.Normal_Love")) {
							animator.ResetTrigger("Start");
							isAnimated = false;
						} else {
							isAnimated = true;
						}
					});

				// After a 1.5 s delay the timer ticks every 10 ms, and Scan counts the ticks 1 to
				// 60 before it stops. With Current 30, interval 20 and Next 100, tick 30 gives (30
				// + 20 × 0.5) / 100 = 0.4.
				var gaugeDisposable = Observable.Interval(TimeSpan.FromSeconds(0.01f))
					.Delay(TimeSpan.FromSeconds(1.5f))
					.Select(_ => 1)
					.Scan((sum, ticks) => sum + ticks)
					.TakeWhile(ticks => ticks <= 60)
					.Subscribe(ticks => {
						float percent = default;

						if(ticks < 60) {
							percent = (pointData.Current + intervalPoint * (ticks / 60f)) / pointData.Next;
						} else {
							isGaugeAnimated = false;
							// The final tick uses the exact end value, clears the busy flag and
							// fires "Full" once the value reaches Next.
							percent = (float)(pointData.Current + intervalPoint) / (float)pointData.Next;
							
							if(1f <= percent) {
								animator.SetTrigger("Full");
							} else {
								animator.ResetTrigger("Full");
							}
						}

						SetGaugeValues(isMoney, percent);
					});

				// The flags are polled every frame, and the watcher and timer subscriptions are
				// disposed once both flags are clear.
				return Observable.Create<Unit>(observer => {
					return this.UpdateAsObservable()
						.Where(_ => {
							return !isAnimated && !isGaugeAnimated;
						})
						.Subscribe(_ => {
							animeDisposable?.Dispose();
							gaugeDisposable?.Dispose();
							observer.OnNext(Unit.Default);
							observer.OnCompleted();
						})
						.AddTo(this)
					;
				});
			}

			/// <summary>
			/// Animates the money gauge as observable.
			/// </summary>
			/// <returns>The money gauge as observable.</returns>
			IObservable<Unit> AnimateMoneyGaugeAsObservable(int addMoney = 0, bool isStart = true) {
				return AnimatePointGaugeAsObservable(true, addMoney, isStart);
			}

			/// <summary>
			/// Animates the love gauge as observable.
			/// </summary>
			/// <returns>The love gauge as observable.</returns>
			/// <param name="addLove">Add love.</param>
			IObservable<Unit> AnimateLoveGaugeAsObservable(int addLove = 0, bool isStart = true) {
				return AnimatePointGaugeAsObservable(false, addLove, isStart);
			}

			/// <summary>
			/// Sets the gauge values.
			/// </summary>
			/// <param name="isMoney">Is money.</param>
			/// <param name="percent">Percent.</param>
			void SetGaugeValues(bool isMoney, float percent) {
				// A value of 1 or more shows "MAX" instead of a percentage, and the animator bool
				// is written only when it changes.
				var isOver = 1f <= percent;
				if(isMoney) {
					_imgPointGauge.rectTransform.anchorMax = new Vector2(percent, 1f);
					_txtPointValue.text = isOver ? "MAX" : JALRERA.Utility.Extensions.Percent(percent);
					
					if(_animatorPoint.GetBool("IsOver") != isOver) {
						_animatorPoint.SetBool("IsOver", isOver);
					}
				} else {
					_imgLoveGauge.rectTransform.anchoredPosition = Vector2.zero;
					// The anchor is set to 1 - percent, so a value of 0.25 puts anchorMin.x at
					// 0.75 and fills the right quarter.
					_imgLoveGauge.rectTransform.anchorMin = new Vector2(1 - percent, 0);
					_txtLoveValue.text = isOver ? "MAX" : JALRERA.Utility.Extensions.Percent(percent);
					
					if(_animatorLove.GetBool("IsOver") != isOver) {
						_animatorLove.SetBool("IsOver", isOver);
					}
				}
			}

			/// <summary>
			/// Updates the story values.
			/// </summary>
			void UpdateStoryValues() {
				var scenarioData = CharacterDataProperty.Value.ScenarioLevelsRow();
				// For example, chapter 3 episode 5 shows as "3 - 5".
				_txtStoryValue.text = $"{scenarioData.Chapter} - {scenarioData.Ep}";
			}
		}
	}
}
