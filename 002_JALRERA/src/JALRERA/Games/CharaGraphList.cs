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
		/// Static and mutable, so it is shared by all instances and any code can change it.
		/// </summary>
		public static int eventID = 2;
		public readonly ReactiveProperty<ListType> ListTypeProperty = new ReactiveProperty<ListType>();

		protected override void Start()
		{
			base.Start();
		}
	}
}
