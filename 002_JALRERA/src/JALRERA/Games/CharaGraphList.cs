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
	/// <summary>
	/// Event graph list with tabs for graph, ranking, contribution and compensation views.
	/// </summary>
	public class CharaGraphList : BaseListContents<CharaGraphList>
	{
		[SerializeField] Text _txtTitle;
		[SerializeField] Text _txtDiscription;
		[SerializeField] List<RectTransform> _typeParents;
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

			// The event's rewards: one row a rank, then the notice of the day they are sent.
			_charaGraphDataProperty.Where(data => data != null).Subscribe(data =>
			{
				_txtTitle.text = data.title;
				_txtDiscription.text = data.description;
				_emptyFrame.SetActive(data.ranks.Count == 0);
				for (var i = 0; i < data.ranks.Count; i++)
				{
					var ranking = i + 1;
					var rankData = data.ranks[i];
					CharaGraphCompensationRow.Create(row =>
					{
						row._ranking.Value = ranking;
						row.CharaGraphRankDataProperty.SetValueAndForceNotify(rankData);
						row.SetParent(_rectContentsParent);
					});
				}
				CharaGraphCompensationRow.Create(row =>
				{
					row._ranking.Value = 9;
					row._distribution_day.Value = data.distribution_day;
					row.SetParent(_rectContentsParent);
				});
			}).AddTo(this);

			ApiManager.AuthAsObservable
				.SelectMany(api => api.Sale.GetSalesEventDataAsObservable(eventID))
				.Subscribe(data => _charaGraphDataProperty.Value = data)
				.AddTo(this);
		}
	}
}
