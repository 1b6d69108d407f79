/*
 * Shows the user's present list. On start it localizes its labels, logs the screen and builds one
 * row per non-empty saved present. The receive-all button snapshots the saved presents and calls
 * the receive API through ApiManager.AuthAsObservable. On success it opens the detail view with
 * the snapshot and rebuilds the list; on error it shows an OK dialog whose button calls
 * RemoveChildrens on the menu UI transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;
using JALRERA.Utility;
using JALRERA.UI;
using JALRERA.Manager;
using Database = JALRERA.Manager.Database;

namespace JALRERA.Games
{
    public class PresentBox : BaseListContents<PresentBox>
    {
        [SerializeField]
        GameObject _iconPresentBox = default;

        [SerializeField]
        Button _btnAllGet = default;

        [SerializeField]
        TextMeshProUGUI _txtAllGet = default;

        [SerializeField]
        TextMeshProUGUI _txtTitle = default;

        [SerializeField]
        TextMeshProUGUI _txtEmptyPresents = default;

        protected override void Start()
        {
            base.Start();

            _txtTitle.SetTextKey("PresentBox");
            _txtEmptyPresents.SetTextKey("EmptyPresentBox");
            _txtAllGet.SetTextKey("AllGet");
            _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = "BackKana".ReturnTextKey();

            AnalyticsManager.ContentScreen("プレゼントボックス", "PresentBox");

            // Both start hidden until CreatePresentList decides from the saved count.
            _iconPresentBox.SetActive(false);
            _btnAllGet.gameObject.SetActive(false);
            CreatePresentList();

            _btnAllGet.OnClickAsObservable().Subscribe(_ => {

				AnalyticsManager.SelectContent("ボタン", "プレゼント一括取得");
				// Copied into a new list before the request, so the detail view receives the
				// presents as they were before receiving.
				var beforPresentData = new List<UserPresentBoxRow>(Database.Instance.SaveData.UserPresentBoxData);
				ApiManager.AuthAsObservable.SelectMany(api =>
				{
					return api.UserPresent.ReceivePresentAsObservable();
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
						detail.UserPresents.SetValueAndForceNotify(beforPresentData);
					});
					CreatePresentList();
				}).Subscribe();
				
			});

			// Runs every frame and overrides what CreatePresentList set. The icon shows only while
			// the saved count is zero; otherwise the receive-all button shows.
			this.UpdateAsObservable().Subscribe(_ => {
		            _iconPresentBox.SetActive(true);
		            _btnAllGet.gameObject.SetActive(false);
		            if (PresentsBox.SaveDatas().Count > 0) {
		                _iconPresentBox.SetActive(false);
		                _btnAllGet.gameObject.SetActive(true);
		            }
			}).AddTo(this);
			
        }

		/// <summary>
		/// Clears existing rows first, so calling it again rebuilds the list instead of duplicating
		/// it. Empty entries are skipped, and each row from PresentBoxRow.CreateAsObservable is
		/// added with SetScrollContents.
		/// </summary>
		public void CreatePresentList()
        {
            _rectContentsParent.RemoveChildrens();
            if (PresentsBox.SaveDatas().Count > 0)
            {
                _iconPresentBox.SetActive(false);
                _btnAllGet.gameObject.SetActive(true);
                PresentsBox.SaveDatas().ToObservable().Where(data => data.IsEmpty() == false)
               .SelectMany(PresentBoxRow.CreateAsObservable)
                .Subscribe(row => {
                    SetScrollContents(row);
                });
            }
            else {
                _iconPresentBox.SetActive(true);
                _btnAllGet.gameObject.SetActive(false);
            }
        }
    }
}
