/*
 * A row in the present box list that shows one present and lets the user receive it.
 * CreateAsObservable makes a row and pushes the present into UserPresentData. Start's subscription
 * fills in the name, description and sprite by category, writes a receipt deadline or an
 * indefinite-period label, and wires the get button. A click logs analytics, plays a sound and
 * calls the receive API with that present's ID. On success it opens the detail view with this
 * present and hides the row; on error it shows an OK dialog whose button calls RemoveChildrens on
 * the menu UI transform.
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
    public class PresentBoxRow : ContentChildren<PresentBoxRow> 
    {
        public readonly ReactiveProperty<UserPresentBoxRow> UserPresentData = new ReactiveProperty<UserPresentBoxRow>();

        [SerializeField]
        Image _imgItemBackground = default;

        [SerializeField]
        Image _imgItem = default;

        [SerializeField]
        TextMeshProUGUI _txtReceiveLimit = default;

        [SerializeField]
        TextMeshProUGUI _txtName = default;

        [SerializeField]
        TextMeshProUGUI _txtDescription = default;

        [SerializeField]
        Button _btnPurchase = default;

        [SerializeField]
        TextMeshProUGUI _txtPurchase = default;

        UserPresentBoxRow _userPresentsBoxRow;

        public static IObservable<PresentBoxRow> CreateAsObservable(UserPresentBoxRow userPresentsBoxRow)
        {
            return CreateAsObservable().Do(row =>
            {
                row.UserPresentData.SetValueAndForceNotify(userPresentsBoxRow);
            });
        }

        void Start()
        {
            _txtPurchase.SetTextKey("Get");
            targetObject = _btnPurchase.gameObject ;
            // UserPresentData replays its latest value to a new subscriber, so a value pushed by
            // CreateAsObservable before Start still reaches this handler.
            UserPresentData.Subscribe(userPresentData =>
            {
                // These stay empty when no category case matches, so the labels are cleared rather
                // than left showing the old present.
                string name = string.Empty;
                string description = string.Empty;
                switch (userPresentData.ItemCategory)
                {
                    case (int)ItemCategoryType.Items:
                        var itemRow = Items.FindMaster(userPresentData.ItemID);
                        name = itemRow.Name;
                        description = itemRow.Description;
                        // The master row ID is compared against ItemID cast to int.
                        // SmallDevilChance swaps in the current character's sprite from the
                        // characters set.
                        switch (itemRow.ID)
                        {
                            case (int)ItemID.SmallDevilChance:
                                _imgItem.LoadingSprite("characters",Characters.CurrentRow().SmallDevilName());
                                break;
                            default:
                                _imgItem.LoadingSprite("items",itemRow.ID);
                                break;
                        }
                     break;
                    case (int)ItemCategoryType.Presents:
                        var presentRow = Presents.FindMaster(userPresentData.ItemID);
                        name = presentRow.Name;
                        description = presentRow.Description;
                        _imgItem.LoadingSprite("items", presentRow.ID);
                        break;
                    case (int)ItemCategoryType.Avatars:
                        var avatarRow = Avatars.FindMaster(userPresentData.ItemID);
                        name = avatarRow.Name;
                        description = avatarRow.Description;
                        _imgItem.LoadingSprite("items", avatarRow.ID);
                        break;
                }
                _txtName.text = name;
                _txtDescription.text = description;
                // EndTimeToDouble is read as seconds since the Unix epoch and shown as
                // year/month/day without zero padding. The DateTime has an unspecified kind, so no
                // time zone conversion is applied.
                if (userPresentData.EndTime != string.Empty)
                {
                    _txtReceiveLimit.text = "["+"ReceiptDeadline".ReturnTextKey()+"]";
                    _txtReceiveLimit.text += new DateTime(1970, 1, 1).AddSeconds(userPresentData.EndTimeToDouble()).ToString("yyyy/M/d");
                }
                else
                {
                    _txtReceiveLimit.text = "["+"IndefinitePeriod".ReturnTextKey()+"]";
                }
                _btnPurchase.OnClickAsObservable().Subscribe(_ =>
                {

					AnalyticsManager.SelectContent("ボタン", "プレゼント取得");
					SoundManager.PlaySE("OK");
					ApiManager.AuthAsObservable.SelectMany(api =>
					{
						return api.UserPresent.ReceivePresentAsObservable(userPresentData.ID);
					})
					.DoOnError(exception =>
					{
						Dialog.Open(DialogStyle.OK, "ErrorOccurred".ReturnTextKey(), dialog =>
						{
							dialog.YesButtonOnClickAsObservable().Subscribe(__ =>
							{
								UIManager.MenuUiRectTransform.RemoveChildrens();
							});
						});
					})
					.DoOnCompleted(() =>
					{
						PresentBoxDetail.ShowContentsAsObservable().Subscribe(detail => {
							detail.UserPresent.SetValueAndForceNotify(userPresentData);
						});
						// Hides the row instead of removing it; it stays under the content parent
						// until the list is cleared and rebuilt.
						gameObject.SetActive(false);
					}).Subscribe();

				});
            });
        }
    }
}
