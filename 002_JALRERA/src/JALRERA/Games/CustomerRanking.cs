/*
 * Shows a paged ranking list for the current character, with one ranking type per toggle. The
 * ranking type property is the single trigger: tab changes and the prev and next buttons set
 * _pagingIndex and then fire it. Its subscriber then fetches that page through the authenticated
 * API and rebuilds the rows. The prev and next page numbers returned with each page are kept in
 * two reactive properties, and these enable or disable the buttons. _pagingIndex is state shared
 * by every handler, so it must be set before the type property fires.
 */
using System.Collections.Generic;
using static _SQ.Scripts.Api.ApiParam;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class CustomerRanking : BaseListContents<CustomerRanking>
    {
        /// <summary>
        /// The placeholder is filled with the current character's name to form the title.
        /// </summary>
        const string CustomerRankingTitle = "{0} ランキング";

        [SerializeField] TextMeshProUGUI _txtTitle;
        [SerializeField] TextMeshProUGUI _txtDate;

        [SerializeField] Button _btnPrev;
        [SerializeField] TextMeshProUGUI _txtPrev;

        [SerializeField] Button _btnNext;
        [SerializeField] TextMeshProUGUI _txtNext;

        [SerializeField] List<Toggle> _ranikingToggles;

        [SerializeField] CustomerRankingRow _personalRankingRow;

        [SerializeField] GameObject _emptyFrame;

        /// <summary>
        /// Subscribing to it replays its current value, so the default type loads page 1 as soon as
        /// Start runs.
        /// </summary>
        readonly ReactiveProperty<CustomerRankingType> _rankingTypeProperty = new ReactiveProperty<CustomerRankingType>();

        /// <summary>
        /// Holds the previous page number from the last response; 0 disables the Prev button.
        /// </summary>
        readonly IntReactiveProperty _prevIndexProperty = new IntReactiveProperty(0);

        /// <summary>
        /// Holds the next page number from the last response; 0 disables the Next button.
        /// </summary>
        readonly IntReactiveProperty _nextIndexProperty = new IntReactiveProperty(0);

        /// <summary>
        /// The page the next fetch asks for. It is reset to 1 on a tab change and copied from the
        /// prev or next property on a button click.
        /// </summary>
        int _pagingIndex = 1;

        protected override void Start()
        {
            base.Start();

            AnalyticsManager.ContentScreen("ランキング", nameof(CustomerRanking));

            // Holds the pending page request; a newer page drops it, so an older answer never
            // lands on the newer page.
            var request = new SerialDisposable().AddTo(this);

            _rankingTypeProperty.Subscribe(type => {

                AnalyticsManager.SelectContent("タブ", type.ToString("G"));

                _txtTitle.text = string.Format(CustomerRankingTitle, Characters.CurrentRow().Name);

                request.Disposable = ApiManager.AuthAsObservable
                    .SelectMany(api =>
                        api.Ranking.GetRankingDataAsObservable(
                            Characters.CurrentData().CharacterID, type, _pagingIndex
                        )
                    )
                    .Subscribe(rankingData =>
                    {
                        // Old rows are cleared first, so pages replace each other instead of
                        // piling up.
                        _rectContentsParent.RemoveChildrens();

                        _txtPrev.text = rankingData.PrevTitle(type);
                        _txtNext.text = rankingData.NextTitle(type);
                        _txtDate.text = rankingData.DateTitle(type, _pagingIndex);

                        // Force notify refreshes the button states even when a page number
                        // repeats.
                        _prevIndexProperty.SetValueAndForceNotify(rankingData.prev);
                        _nextIndexProperty.SetValueAndForceNotify(rankingData.next);

                        // With no entries, only the empty frame shows and the personal row is
                        // hidden.
                        if (rankingData.ranks.Count <= 0)
                        {
                            _emptyFrame.SetActive(true);
                            _personalRankingRow.gameObject.SetActive(false);
                        }
                        else
                        {
                            _emptyFrame.SetActive(false);
                            _personalRankingRow.gameObject.SetActive(true);
                            rankingData.ranks.ForEach(userRanking =>
                            {
                                ContentChildren<CustomerRankingRow>.Create(row =>
                                {
                                    row.RankingUserDataProperty.SetValueAndForceNotify(userRanking);
                                    row.SetParent(_rectContentsParent);
                                });
                            });
                            // The personal row shows the player's own entry below the list.
                            _personalRankingRow.RankingUserDataProperty.SetValueAndForceNotify(rankingData.user_rank);
                        }
                    });
            });

            _ranikingToggles.ForEach(toggle =>
            {
                // The selected tab is not interactable, so tapping the active tab does not
                // refetch.
                toggle.interactable = !toggle.isOn;
                // Skip(1) drops the value emitted on subscribe, so only real changes play a sound
                // and fetch.
                toggle.OnValueChangedAsObservable().Skip(1).Subscribe(isOn =>
                {
                    toggle.interactable = !isOn;
                    if (!isOn)
                    {
                        // Clears a leftover highlight so the deselected tab goes back to its
                        // normal look.
                        toggle.animator.ResetTrigger("Highlighted");
                        toggle.animator.SetTrigger("Normal");
                    }
                    else
                    {
                        SoundManager.PlaySE("Select");
                        _pagingIndex = 1;
                        // The toggle's position in the list is cast to the enum, so the list order
                        // must match CustomerRankingType.
                        _rankingTypeProperty.SetValueAndForceNotify((CustomerRankingType)_ranikingToggles.IndexOf(toggle));
                    }
                });
            });


            _prevIndexProperty.Subscribe(index =>
            {
                _btnPrev.interactable = index != 0;
            });

            _nextIndexProperty.Subscribe(index =>
            {
                _btnNext.interactable = index != 0;
            });

            _btnPrev.OnClickAsObservable().Subscribe(_ =>
            {
                AnalyticsManager.SelectContent("ボタン", "Prev");
                SoundManager.PlaySE("OK");
                _pagingIndex = _prevIndexProperty.Value;
                // Re-emitting the unchanged type makes the subscriber refetch with the new page.
                // For example, a response with prev = 3 makes Prev request page 3.
                _rankingTypeProperty.CurrentForceNotify();
            });

            _btnNext.OnClickAsObservable().Subscribe(_ =>
            {
                AnalyticsManager.SelectContent("ボタン", "Next");
                SoundManager.PlaySE("OK");
                _pagingIndex = _nextIndexProperty.Value;
                _rankingTypeProperty.CurrentForceNotify();
            });
        }
    }
}
