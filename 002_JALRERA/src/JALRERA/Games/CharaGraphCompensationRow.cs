/*
 * Builds one row of an event's reward tab from the rank that the list sets in `_ranking` before
 * this row's `Start` runs. `Start` reads that rank once. Ranks 1 to 3 get a medal sprite and a
 * coloured label, and 9 turns the row into the notice of the day rewards are sent. For every other
 * rank, `Start` subscribes to the rank's data, lists each reward as a line of text and spawns icon
 * rows under `_charaGraphRewardRow` for at most three of them.
 */
using System;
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
	public class CharaGraphCompensationRow : ContentChildren<CharaGraphCompensationRow>
	{
		[SerializeField] public Text _txtRank;
		[SerializeField] Image _imgRank;
		[SerializeField] public Text _txtItem;
		[SerializeField] public Text _txtContents;
		[SerializeField] Image _imgUnderLine;
		[SerializeField] protected RectTransform _charaGraphRewardRow;

		public IntReactiveProperty _ranking = new IntReactiveProperty();
		public StringReactiveProperty _distribution_day = new StringReactiveProperty();
		public ReactiveProperty<CharaGraphData.RankData> CharaGraphRankDataProperty = new ReactiveProperty<CharaGraphData.RankData>();

		/// <summary>
		/// Matches the `category_id` of reward items; only Dia, Items, Presents and Still produce
		/// text here.
		/// </summary>
		private enum ItemCategory
		{
			Dia = 1,
			Items = 2,
			Presents = 3,
			Characters = 4,
			Works = 5,
			Money = 6,
			Still = 7,
		}

		void Start()
		{
			_txtContents.gameObject.SetActive(false);
			_imgUnderLine.gameObject.SetActive(true);

			// The rank is read only here, so a later change to `_ranking` does not redraw the row.
			switch(_ranking.Value)
			{
				case 1:
					_imgRank.LoadingSprite("rankings", "ID_" + _ranking.Value);
					_txtRank.text = _ranking.Value + "位";
					_txtRank.color = Colors.lightYellow;

					break;
				case 2:
					_imgRank.LoadingSprite("rankings", "ID_" + _ranking.Value);
					_txtRank.text = _ranking.Value + "位";
					_txtRank.color = Colors.silver;
					 
					break;
				case 3:
					_imgRank.LoadingSprite("rankings", "ID_" + _ranking.Value);
					_txtRank.text = _ranking.Value + "位";
					_txtRank.color = Colors.bronze;
					
					break;
				// 9 is the value `CharaGraphList` gives the row it adds after all rank rows, so
				// this row shows the notice alone and hides every other element.
				case 9:
					_imgRank.gameObject.SetActive(false);
					_txtRank.gameObject.SetActive(false);
					_txtItem.gameObject.SetActive(false);
					_imgUnderLine.gameObject.SetActive(false);
					_txtContents.gameObject.SetActive(true);
					_txtContents.text = "報酬は" + _distribution_day.Value + "にプレゼントボックスに送られます";

					break;
				// Any other rank hides the medal and shows the same fixed label for the 4th to 6th
				// band, centred.
				default:
					_imgRank.gameObject.SetActive(false);
					_txtRank.text = "4位〜\n6位";
					_txtRank.alignment = TextAnchor.MiddleCenter;

					break;
			}

			// The notice row is given no rank data, so it subscribes to nothing.
			if(_ranking.Value != 9)
			{
				// A `ReactiveProperty` replays its current value on subscribe, so the data pushed
				// by the list's `Create` callback is drawn here.
				CharaGraphRankDataProperty.Subscribe(rankingData =>
				{
					string itemText = string.Empty;
					int count = 0;

					rankingData.items.ForEach(rankingItemData=> 
					{
						// A newline is added before every entry after the first, once only, as an
						// entry that adds no text leaves it open; the one left at the end is
						// trimmed, so the text has no trailing break or blank line.
						if(itemText.Length != 0 && !itemText.EndsWith("\n"))
							itemText += "\n";

						// Characters, Works and Money match no case and add no text, yet each
						// still counts toward the three icon rows below.
						switch((ItemCategory)rankingItemData.category_id)
						{
							case ItemCategory.Dia:
								itemText = itemText + "ソウルストーン" + " ×" + rankingItemData.value.ToString();
								break;
							case ItemCategory.Items:
								itemText = itemText + rankingItemData.name + " ×" + rankingItemData.value.ToString();
								break;
							case ItemCategory.Presents:
								itemText += "アバターアイテム";
								break;
							case ItemCategory.Still:
								itemText += "特別なスチル";
								break;
						}

						count++;
						// With five items, icons are made for the first three, but all five are
						// named in the text.
						if (count <= 3)
						{
							CharaGraphRewardRow.Create(row=>
							{
								row.CharaGraphRankItemDataProperty.SetValueAndForceNotify(rankingItemData);
								row.SetParent(_charaGraphRewardRow);
							});
						}
					});

					// Removes the break left open by the last entry, or by trailing entries that
					// added no text.
					_txtItem.text = itemText.TrimEnd('\n');
					
				});
			}
		}
	}
}
