/*
 * Fills an event screen that has four tabs: sales bars, sales ranking, player contributions and
 * rewards. Each tab is one parent transform, shown when its toggle turns on. Once authentication
 * emits an API object, the sales event data for the static `eventID` is fetched and stored in
 * `_charaGraphDataProperty`. When that property is non-null, it creates the rows of all four tabs
 * at once. `_typeParents` and `_typeToggles` are indexed by `ListType`, so their inspector order
 * must follow the enum.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using Firebase.Database;

namespace JALRERA.Games
{
	public class CharaGraphList : BaseListContents<CharaGraphList>
	{
		[SerializeField] Text _txtTitle;
		[SerializeField] Text _txtDiscription;
		/// <summary>
		/// Indexed by `(int)ListType`: Graph 0, Ranking 1, Contribution 2, Compensation 3.
		/// </summary>
		[SerializeField] List<RectTransform> _typeParents;
		/// <summary>
		/// A toggle's position in this list is cast to `ListType`, so the toggles must be in enum
		/// order too.
		/// </summary>
		[SerializeField] List<Toggle> _typeToggles;
		[SerializeField] GameObject _emptyFrame;

		public ReactiveProperty<CharactersRow> CharactersRow;
		
		public enum ListType { Graph, Ranking, Contribution, Compensation }

		readonly ReactiveProperty<CharaGraphData> _charaGraphDataProperty = new ReactiveProperty<CharaGraphData>();
		/// <summary>
		/// The event shown: set by the banner that opens the list.
		/// </summary>
		public static int eventID = 2;
		public readonly ReactiveProperty<ListType> ListTypeProperty = new ReactiveProperty<ListType>();

		protected override void Start()
		{
			base.Start();

			// Each tab shows its own parent's rows.
			ListTypeProperty.Subscribe(type =>
			{
				// For example, Ranking (1) activates only `_typeParents[1]` and hides the other
				// three.
				for (var i = 0; i < _typeParents.Count; i++)
					_typeParents[i].gameObject.SetActive(i == (int)type);
			}).AddTo(this);
			_typeToggles.ForEach(toggle =>
			{
				// Only a toggle turning on switches the tab; the matching turn-off event of the
				// previous toggle is ignored.
				toggle.OnValueChangedAsObservable()
					.Where(isOn => isOn)
					.Subscribe(_ => ListTypeProperty.Value = (ListType)_typeToggles.IndexOf(toggle))
					.AddTo(this);
			});

			// The event's sales: a bar a character, the same as a ranking, and the player's own
			// sales; its rewards: one row a rank, then the notice of the day they are sent.
			_charaGraphDataProperty.Where(data => data != null).Subscribe(data =>
			{
				_txtTitle.text = data.title;
				_txtDiscription.text = data.description;
				// The empty frame depends only on the count of reward ranks, not on whether any
				// sales bars exist.
				_emptyFrame.SetActive(data.ranks.Count == 0);
				// Bars are scaled against the total of the first graph entry. If that total is
				// 2,000, a total of 500 fills a quarter of the bar; with no entries the value is
				// 0.
				var maxTotal = data.graphs.Count > 0 ? data.graphs[0].total : 0;
				for (var i = 0; i < data.graphs.Count; i++)
				{
					// Copied into a local on each pass because a `for` variable is shared by all
					// lambdas, and the `Create` callbacks read it.
					var ranking = i + 1;
					var graphData = data.graphs[i];
					CharaGraphListRow.Create(row =>
					{
						row._maxTotal.Value = maxTotal;
						row.CharaGraphDataProperty.SetValueAndForceNotify(graphData);
						row.SetParent(_typeParents[(int)ListType.Graph]);
					});
					CharaGraphRankingRow.Create(row =>
					{
						row._txtRank.text = ranking + "位";
						row.CharaGraphRankingDataProperty.SetValueAndForceNotify(graphData);
						row.SetParent(_typeParents[(int)ListType.Ranking]);
					});
				}
				data.users.ForEach(userData => CharaGraphUserRow.Create(row =>
				{
					row.CharaGraphUserDataProperty.SetValueAndForceNotify(userData);
					row.SetParent(_typeParents[(int)ListType.Contribution]);
				}));
				for (var i = 0; i < data.ranks.Count; i++)
				{
					var ranking = i + 1;
					var rankData = data.ranks[i];
					CharaGraphCompensationRow.Create(row =>
					{
						row._ranking.Value = ranking;
						row.CharaGraphRankDataProperty.SetValueAndForceNotify(rankData);
						row.SetParent(_typeParents[(int)ListType.Compensation]);
					});
				}
				// Added after all rank rows so that the notice comes last; rank 9 and
				// `distribution_day` make that row show the notice instead of rewards.
				CharaGraphCompensationRow.Create(row =>
				{
					row._ranking.Value = 9;
					row._distribution_day.Value = data.distribution_day;
					row.SetParent(_typeParents[(int)ListType.Compensation]);
				});
			}).AddTo(this);

			// `SelectMany` starts one fetch for each emission of `AuthAsObservable`.
			ApiManager.AuthAsObservable
				.SelectMany(api => api.Sale.GetSalesEventDataAsObservable(eventID))
				.Subscribe(data => _charaGraphDataProperty.Value = data)
				.AddTo(this);
		}
	}
}
