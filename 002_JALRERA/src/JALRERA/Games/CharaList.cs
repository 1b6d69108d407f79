/*
 * Shows the list of all characters. Whenever CharactersRowList holds a non-null list, the parent
 * is cleared and one CharaListRow is added per entry. Start seeds the list from
 * Characters.Master(), and other screens force-notify it after a contract change to rebuild the
 * rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UniRx;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games
{
	public class CharaList : BaseListContents<CharaList>
	{
		[SerializeField] private TextMeshProUGUI _txtTitle;

		/// <summary>
		/// Initialised here so that other screens can force-notify it even before a list is
		/// assigned.
		/// </summary>
		public ReactiveProperty<List<CharactersRow>> CharactersRowList = new ReactiveProperty<List<CharactersRow>>();

		protected override void Start()
		{
			base.Start();
			_txtTitle.SetTextKey("DevilList");

			AnalyticsManager.ContentScreen("キャラクター一覧", "CastList");
			CharactersRowList
			.Where(list => list != null)
			.Subscribe(list =>
			{
				_rectContentsParent.RemoveChildrens();
				list
				.ToObservable()
				.SelectMany(CharaListRow.CreateAsObservable)
				.Subscribe(castRow => castRow.SetParent(_rectContentsParent));
			});

			// A force-notify rebuilds the rows even when the value is already the same list.
			CharactersRowList.SetValueAndForceNotify(Characters.Master());
		}
	}
}
