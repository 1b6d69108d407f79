/*
 * Shows a scrollable list of summon creatures and sends a tap on a row to one of three actions,
 * chosen by the state of its dispatch: start a dispatch, collect a finished one, or speed up a
 * running one with an item. Rows write the tapped creature into the shared SummonSelected
 * property. SummonRows rebinds every row after a load, a sort or a collection, and UpdateRow
 * redraws a single row by ID. Start wires every subscription, then builds one row per master
 * creature and pushes the first sorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;

using JALRERA.Utility;
using JALRERA.Manager;
using JALRERA.UI;

namespace JALRERA.Games
{
	public class SummonList : BaseListContents<SummonList>
	{
		/// <summary>
		/// Holds the ID of a summon whose row needs redrawing; its initial 0 is filtered out by the
		/// subscriber in Start, so only positive IDs act.
		/// </summary>
		readonly IntReactiveProperty UpdateRow = new IntReactiveProperty();
		readonly List<SummonListRow> ContentsRows = new List<SummonListRow>();
		/// <summary>
		/// The ordered list that rows are bound to by index; force-notifying it rebinds every row
		/// and recomputes the collect-all button.
		/// </summary>
		readonly ReactiveProperty<List<SummonCharactersRow>> SummonRows = new ReactiveProperty<List<SummonCharactersRow>>();
		/// <summary>
		/// Shared with every row, which writes the tapped creature here.
		/// </summary>
		readonly ReactiveProperty<SummonCharactersRow> SummonSelected = new ReactiveProperty<SummonCharactersRow>();
		/// <summary>
		/// Shared with DispatchList, which writes the dispatch the player chose; a non-null value
		/// is sent to the server.
		/// </summary>
		readonly ReactiveProperty<SummonDispatchData> SummonDispatched = new ReactiveProperty<SummonDispatchData>();

		[SerializeField] TextMeshProUGUI _txtTitle;
		[Header("Contents")]
		[SerializeField] Button _btnAllGet;
		[SerializeField] TextMeshProUGUI _txtAllGet;
		[SerializeField] Button _btnSort;
		[SerializeField] TextMeshProUGUI _txtSort;
		[SerializeField] Animator _getEffect;

		IObservable<Unit> GetAnimationAsObservable()
		{
			// Emits once after one second, and input is blocked from subscription until
			// completion. Because it is joined with Concat, the effect starts only after the
			// request before it finishes.
			return Observable.Timer(new System.TimeSpan(0, 0, 1))
				.DoOnSubscribe(() =>
				{
					UIManager.EventSystemEnable = false;
					_getEffect.gameObject.SetActive(true);
					_getEffect.SetTrigger("Pressed");

					// Each particle renderer's material shader is replaced by the shader found
					// under its own name.
					_getEffect.GetComponentsInChildren<ParticleSystem>()
						.ToObservable()
						.Select(ps => ps.GetComponent<Renderer>())
						.Subscribe(renderer => renderer.material.shader = Shader.Find(renderer.material.shader.name));
				})
				.DoOnCompleted(() => UIManager.EventSystemEnable = true)
				.AsUnitObservable();
		}

		static IObservable<Unit> ReDispatchDialogAsObservable(List<SummonDispatchData> dispatches = null)
		{
			// Before the tutorial is completed this finishes at once with no dialog, so the Concat
			// chains that use it simply end.
			return TutorialManager.IsCompleted == false ? Observable.Empty<Unit>() :
				Observable.Create<Unit>(observer =>
				{
					return Dialog.OpenAsObservable(DialogStyle.YesNo, "UsingSummon".ReturnTextKey())
						.Subscribe(dialog =>
						{
							// One dispatch picks the single-target text; two or more pick the
							// group text.
							dialog.DetailText = (dispatches.Count > 1) ? "RediscoveringGroup".ReturnTextKey() : "RediscoveringSingle".ReturnTextKey();

							// Yes resends the same dispatches through the authenticated API, then
							// emits once and completes; No completes without emitting.
							dialog.YesButtonOnClickAsObservable()
								.SelectMany(_ => ApiManager.AuthAsObservable
									.SelectMany(api => api.DevilDispatch.SummonDispatchAsObservable(dispatches)))
								.Subscribe(_ => 
								{
									observer.OnNext(Unit.Default);
									observer.OnCompleted();
								});

							dialog.NoButtonOnClickAsObservable()
								.Subscribe(_ => observer.OnCompleted());
						});
				});
		}

		protected override void Start()
		{
			base.Start();

			_txtTitle.SetTextKey("UsingSummon");
			_txtAllGet.SetTextKey("AllGet");
			_txtSort.SetTextKey("Sort");

			AnalyticsManager.ContentScreen("小鬼使役", "SummonList");

			// Finds the row bound to that ID and re-pushes its current value, so the row redraws
			// from fresh save data.
			UpdateRow
				.Where(summonId => 0 < summonId)
				.Subscribe(summonId => ContentsRows.Find(row => row.SummonRow.Value.ID == summonId).SummonRow.CurrentForceNotify());

			SummonDispatched
				.Where(dispatch => dispatch != null)
				.Subscribe(dispatch =>
				{
					ApiManager.AuthAsObservable
						.SelectMany(api => api.Area.SummonDispatchAsObservable(dispatch))
						.DoOnCompleted(() =>
						{
							// Once the request completes, both dispatch screens are closed and the
							// creature's row is redrawn.
							FindObjectOfType<DispatchDetail>().Dismiss();
							FindObjectOfType<DispatchList>().Dismiss();
							UpdateRow.SetValueAndForceNotify(dispatch.SummonId);
						})
						.Subscribe();
				});

			// A summon not owned (listed by "show all") has no job to start or collect.
			SummonSelected
				.Where(row => row != null && SummonCharacters.FindSaveData(row.ID) != null)
				.Subscribe(row =>
				{
					AnalyticsManager.SelectContent("ボタン", row.Name);
					SoundManager.PlaySE("OK");

					// Save data exists here because the filter above rejected unowned creatures.
					var data = SummonCharacters.FindSaveData(row.ID);
					var dispatch = data.DispatchData();

					// Empty dispatch: open DispatchList for this creature and hand it
					// SummonDispatched, so the player's choice comes back to this list.
					if (dispatch.IsEmpty())
					{
						AnalyticsManager.SelectContent("ボタン","小鬼使役");
						DispatchList.ShowContentsAsObservable()
							.Subscribe(list =>
							{
								list.CloseButtonEnable.SetValueAndForceNotify(true);
								list.SummonRow.SetValueAndForceNotify(row);
								list.SummonDispatched = SummonDispatched;

								list.OnCloseComplete += () => AnalyticsManager.ContentScreen("小鬼使役", "StaffList");
							});
					}
					else if (dispatch.IsFinished())
					{
						// Finished dispatch: complete it on the server, refresh rows, play the
						// one-second effect, offer to resend the same dispatch, then refresh again
						// whatever the answer.
						AnalyticsManager.SelectContent("ボタン", "報酬回収");
						ApiManager.AuthAsObservable
						   .SelectMany(api => api.Area.SummonDispatchCompleteAsObservable(row.ID))
						   .DoOnCompleted(() => SummonRows.CurrentForceNotify())
						   .Concat(GetAnimationAsObservable())
						   .Concat(ReDispatchDialogAsObservable(new List<SummonDispatchData>() { dispatch }))
						   .DoOnCompleted(() => SummonRows.CurrentForceNotify())
						   .Subscribe();
					}
					else
					{
						// Running dispatch: open ItemDetail with this dispatch; when its item
						// stream completes, the collect-all button is re-enabled and the row
						// redrawn.
						AnalyticsManager.SelectContent("ボタン", "時間ススーム");
						ItemDetail.ShowContentsAsObservable()
							.SelectMany(itemDetail =>
							{
								itemDetail.SummonDispatch.SetValueAndForceNotify(dispatch);
								return itemDetail.OnUseItemObservable;
							})
							.DoOnCompleted(() => 
							{
								AnalyticsManager.ContentScreen("小鬼使役", "StaffList");
								_btnAllGet.interactable = true;
								UpdateRow.SetValueAndForceNotify(dispatch.SummonId);
							})
							.Subscribe();
					}
				});

			// すべて報酬獲得ボタン
			_btnAllGet
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					AnalyticsManager.SelectContent("ボタン", "すべての報酬獲得");
					// Select is lazy, but ToList below runs while the chain is built, so the
					// finished dispatches are captured before the collect-all request is sent.
					var dispatches = SummonCharacters.SaveData()
						.FindAll(row => row.IsWorkFinished())
						.Select(row => row.DispatchData());

					ApiManager.AuthAsObservable
						.SelectMany(api => api.DevilDispatch.SummonDispatchAllCompleteAsObservable())
						.DoOnCompleted(() => SummonRows.CurrentForceNotify())
						.Concat(GetAnimationAsObservable())
						.Concat(ReDispatchDialogAsObservable(dispatches.ToList()))
						.DoOnCompleted(() => SummonRows.CurrentForceNotify())
						.DoOnCompleted(() => _btnAllGet.interactable = false)
						.Subscribe();
				});

			// ソート
			_btnSort
				.OnClickAsObservable()
				.SelectMany(_ => SummonSort.ShowContentsAsObservable()
					.DoOnCompleted(() =>
					{
						// After the sort dialog closes, rows are rebound in the new order.
						SummonRows.SetValueAndForceNotify(SummonSort.DataSort());
						AnalyticsManager.ContentScreen("小鬼使役", "SummonList");
					}))
				.Subscribe();

			SummonRows
				.Where(rows => rows != null)
				.Subscribe(rows =>
				{
					// Rows are created once per master creature; any beyond the current list length
					// are hidden and disabled instead of destroyed.
					ContentsRows
						.ToObservable()
						.Where(listRow => listRow != null)
						.Subscribe(listRow =>
						{
							// Example: with 12 rows created and 9 creatures listed, indexes 0–8
							// are bound and shown while 9–11 are hidden and disabled.
							var index = ContentsRows.IndexOf(listRow);
							listRow.enabled = rows.Count > index;
							listRow.gameObject.SetActive(listRow.enabled);

							if (listRow.isActiveAndEnabled)
							{
								listRow.SummonRow.SetValueAndForceNotify(rows[index]);
								listRow.SummonSelected = SummonSelected;
							}
						});

					// Collect-all is available when at least one saved creature has finished its
					// work.
					_btnAllGet.interactable = SummonCharacters.SaveData()
							.FindIndex(row => row.IsWorkFinished()) > -1;
				});

			// Existing children are cleared so the list holds only the rows built below.
			_rectContentsParent.RemoveChildrens();

			// One row is created per master creature, as "show all" lists the unowned ones too, and
			// the first sorted list is pushed only after all rows exist, so every index below is filled.
			SummonCharacters.Master()
				.ToObservable()
				.SelectMany(_ => ContentChildren<SummonListRow>.CreateAsObservable())
				.Do(listRow =>
				{
					listRow.gameObject.SetActive(false);
					SetScrollContents(listRow);
					ContentsRows.Add(listRow);
				})
				.DoOnCompleted(() =>
				{
					IsContentsDisplayed = true;
					SummonRows.SetValueAndForceNotify(SummonSort.DataSort());
				})
				.Subscribe();
		}
	}
}
