/*
 * A detail view listing presents just received. Setting UserPresents to a non-empty list rebuilds
 * its rows. Setting UserPresent wraps a single present into a one-item list and pushes it through
 * the same path.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UniRx;
using JALRERA.Utility;
using JALRERA.Manager;

namespace JALRERA.UI
{
    public class PresentBoxDetail : BaseListContents<PresentBoxDetail>
    {
        [SerializeField]
        TextMeshProUGUI _txtTitle = default;
        [SerializeField]
        TextMeshProUGUI _txtDetail = default;

        RectTransform _scrollRectTransform;

		public ReactiveProperty<List<Games.UserPresentBoxRow>> UserPresents = new ReactiveProperty<List<Games.UserPresentBoxRow>>();
		public ReactiveProperty<Games.UserPresentBoxRow> UserPresent = new ReactiveProperty<Games.UserPresentBoxRow>();

		protected override void Start()
        {
            base.Start();

            _txtTitle.SetTextKey("PresentGetTitle");
            CloseButtonEnable.SetValueAndForceNotify(true);

            _scrollRectTransform = _scrollRect.GetComponent<RectTransform>();

			UserPresents.Where(presents => presents != null && presents.Count > 0).Subscribe(presents =>
			{
				_rectContentsParent.RemoveChildrens();
				_txtDetail.SetTextKey("PresentGetTitle");
				// Shrinks the scroll area for short lists: 90 units for the first row plus 70 per
				// extra row, so 3 presents give 90 + 140 = 230. Five or more keep the current
				// height.
				if (presents.Count < 5)
				{
					int presentCount = presents.Count;
					var size = _scrollRectTransform.sizeDelta;
					size.y = 90 + (70 * (presentCount - 1));
					_scrollRectTransform.sizeDelta = size;
				}
				presents.ToObservable().SelectMany(JALRERA.Games.PresentBoxDetailRow.CreateAsObservable)
				.Subscribe(row =>
				{
					row.SetParent(_rectContentsParent);
				});
			});

			UserPresent.Where(present => present != null && present.IsEmpty() == false).Subscribe(present =>
			{
				UserPresents.SetValueAndForceNotify(new List<Games.UserPresentBoxRow>() { present });
			});

		}
	}
}
