/*
 * One row in the received-presents detail list. CreateAsObservable makes a row and pushes the
 * given present into PresentData. Start's subscription turns each non-empty value into a quantity
 * label, a sprite and a name looked up by category. Items use the item master, except
 * SmallDevilChance, which shows the current character's SmallDevilName sprite from the characters
 * set. Presents and avatars use their own masters and the items sprite set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PrimeFramework.Semantic;
using UniRx;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games
{
    public class PresentBoxDetailRow : ContentChildren<PresentBoxDetailRow> 
    {
        public readonly ReactiveProperty<UserPresentBoxRow> PresentData = new ReactiveProperty<UserPresentBoxRow>();

        [SerializeField]
        Image _imgItem = default;
        [SerializeField]
        TextMeshProUGUI _txtName = default;
        [SerializeField]
        TextMeshProUGUI _txtValue = default;

        public static IObservable<PresentBoxDetailRow> CreateAsObservable(UserPresentBoxRow presentsBox)
        {
            return CreateAsObservable().Do(row =>
            {
                row.PresentData.SetValueAndForceNotify(presentsBox);
            });
        }
        void Start()
        {
            // PresentData replays its latest value to a new subscriber, so a value pushed by
            // CreateAsObservable before Start still fills the row.
            PresentData.Where(data => data.IsEmpty() == false).Subscribe(presentData =>
            {
                // For example, a Value of 3 is shown as ×3.
                _txtValue.text = $"×{presentData.Value}";
                // ItemCategory is an int, so each case casts the enum. An unlisted category leaves
                // the sprite and name as they were.
                switch (presentData.ItemCategory)
                {
                    case (int)ItemCategoryType.Items:
                        var itemRow = Items.FindMaster(presentData.ItemID);
                        switch (itemRow.Status.GetItemId)
                        {
                            case ItemID.SmallDevilChance:
                                _imgItem.LoadingSprite("characters",Characters.CurrentRow().SmallDevilName());
                                break;
                            default:
                                _imgItem.LoadingSprite("items",itemRow.ID);
                                break;
                        }
                        _txtName.text = itemRow.Name;
                        break;
                    case (int)ItemCategoryType.Presents:
                        var presentRow = Presents.FindMaster(presentData.ItemID);
                        _imgItem.LoadingSprite("items", presentRow.ID);
                        _txtName.text = presentRow.Name;
                        break;
                    case (int)ItemCategoryType.Avatars:
                        var avatarRow = Avatars.FindMaster(presentData.ItemID);
                        _imgItem.LoadingSprite("items", avatarRow.ID);
                        _txtName.text = avatarRow.Name;
                        break;
                }
            });
        }
    }
}
