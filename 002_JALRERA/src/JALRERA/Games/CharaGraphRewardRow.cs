/*
 * Shows the icon and count of one reward item that `CharaGraphCompensationRow` pushes. The sprite
 * set and whether the count is shown depend on the item's category.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.Manager;
using JALRERA.Utility;
using JALRERA.UI;
using Firebase.Database;
using System;

namespace JALRERA.Games
{
	public class CharaGraphRewardRow : ContentChildren<CharaGraphRewardRow>
	{

		[SerializeField] Image _imgIcon;
		[SerializeField] public Text _txtValue;

		public ReactiveProperty<CharaGraphData.RankItemData> CharaGraphRankItemDataProperty = new ReactiveProperty<CharaGraphData.RankItemData>();

        /// <summary>
        /// Uses the same numbering as the private enum in `CharaGraphCompensationRow`, and the
        /// `category_id` of one item is read through both.
        /// </summary>
        public enum ItemCategory
		{
			Dia = 1,
			Items = 2,
			Presents = 3,
			Characters = 4,
			Works = 5,
			Money = 6,
			Still = 7
		}
		
		void Start()
		{
			CharaGraphRankItemDataProperty.Subscribe(itemData =>
			{
				// Characters, Works and Money match no case, so the row keeps the icon and text it
				// already has; Still hides the count but loads no icon.
				switch((ItemCategory)itemData.category_id)
				{
					case ItemCategory.Dia:
						// Diamonds always use sprite 1 of "credits", whatever `item_id` holds.
						_imgIcon.LoadingSprite("credits", 1);
						_txtValue.text = itemData.value.ToString();
						break;
					case ItemCategory.Items:
						_imgIcon.LoadingSprite("items", itemData.item_id);
						_txtValue.text = itemData.value.ToString();
						break;
					case ItemCategory.Presents:
						_imgIcon.LoadingSprite("presents", itemData.item_id);
						_txtValue.gameObject.SetActive(false);
						break;
					case ItemCategory.Still:
						_txtValue.gameObject.SetActive(false);
						break;
				}
			});
		}
	}
}
