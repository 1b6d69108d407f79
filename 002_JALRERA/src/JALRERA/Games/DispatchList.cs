/*
 * Builds the list of dispatch areas for one summon. Whenever SummonRow is set to a non-null row,
 * existing rows are removed and one DispatchListRow is created per area in the master data, each
 * pairing that area's ID with the summon's ID. Every row receives this list's SummonDispatched
 * property, so a confirmation made through any row arrives here.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using JALRERA.Utility;
using JALRERA.UI;
using JALRERA.Manager;

namespace JALRERA.Games
{
    public class DispatchList : JALRERA.UI.BaseListContents<DispatchList>
    {
        [SerializeField] TextMeshProUGUI _txtTitle;

        public ReactiveProperty<SummonCharactersRow> SummonRow = new ReactiveProperty<SummonCharactersRow>();
        public ReactiveProperty<SummonDispatchData> SummonDispatched;

        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("UsingSummon");
            AnalyticsManager.ContentScreen("派遣先一覧", "WorkingsList");

            // The property starts out holding null, so the filter waits until a summon is actually
            // assigned.
            SummonRow
                .Where(a => a != null)
                .Subscribe(summonRow =>
                {
                    _rectContentsParent.RemoveChildrens();

                    Areas.Master()
                        .ToObservable()
                        .SelectMany(row => DispatchListRow.CreateAsObservable(new SummonDispatchData()
                        {
                            AreaId = row.ID,
                            SummonId = summonRow.ID
                        }))
                        .Subscribe(row =>
                        {
                            row.SummonDispatched = SummonDispatched;
                            this.SetScrollContents(row, null);
                        });
                })
                .AddTo(this);
        }
    }
}
