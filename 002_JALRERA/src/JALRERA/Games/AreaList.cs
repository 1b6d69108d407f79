/*
 * Builds the area list: it clears the content parent's children, then creates one AreaListRow per
 * master area and adds each row to the scroll view as its creation emits.
 */
using System.Linq;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;

namespace JALRERA.Games
{
    public class AreaList : BaseListContents<AreaList>
    {
        [SerializeField] private TextMeshProUGUI _txtTitle = null;

        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("AreaList");
            AnalyticsManager.ContentScreen("エリア紹介", nameof(AreaList));
            // Clearing first stops rows from any earlier build from staying next to the new ones.
            _rectContentsParent.RemoveChildrens();

            Areas.Master()
                .ToObservable()
                .SelectMany(AreaListRow.CreateAsObservable)
                .Subscribe(row =>
                {
                    SetScrollContents(row);
                });
        }
    }
}
