/*
 * One row in the dispatch area list: it shows an area as locked or open for the summon paired with
 * it. On click it opens a DispatchDetail that shares this row's SummonDispatch and
 * SummonDispatched objects. Rows are made through CreateAsObservable, which sets the pair before
 * Start subscribes; the property hands its current value to the new subscriber, so the view is
 * still drawn. A click passes two gates: the saved area must be released and, if area data exists,
 * it must allow dispatch.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System;
using JALRERA.Utility;
using JALRERA.UI;
using JALRERA.Manager;
using System.Collections.Generic;

namespace JALRERA.Games
{
    public class DispatchListRow : JALRERA.UI.ContentChildren<DispatchListRow>
    {
        [SerializeField] Image _imgBackground;

        [SerializeField] List<Sprite> _spriteBGFrames;

        [SerializeField] GameObject _frameNormal;
        [SerializeField] Button _btnAreas;
        [SerializeField] TextMeshProUGUI _txtAreaName;

        [SerializeField] GameObject _frameAreasIcon;
        [SerializeField] List<Image> _areasFrame;
        [SerializeField] List<Sprite> _expantionIcons;

        [SerializeField] TextMeshProUGUI _txtTypeValue;
        [SerializeField] TextMeshProUGUI _txtTimeValue;
        [SerializeField] TextMeshProUGUI _txtMoneyValue;

        [SerializeField] GameObject _imgRock;

        public ReactiveProperty<SummonDispatchData> SummonDispatch = new ReactiveProperty<SummonDispatchData>();

        public ReactiveProperty<SummonDispatchData> SummonDispatched;

        public static IObservable<DispatchListRow> CreateAsObservable(SummonDispatchData dispatch)
        {
            return CreateAsObservable()
                .Do(row =>
                {
                    // Force-notify fires subscribers even if the stored value already equals the
                    // new one.
                    row.SummonDispatch.SetValueAndForceNotify(dispatch);
                });
        }

        void Start()
        {
            selectedObserver
                .Subscribe(_ => _btnAreas.onClick.Invoke());

            _btnAreas
                .OnClickAsObservable()
                .Where(_ =>
                {
                    // 派遣先ロックチェック
                    UserAreaDataRow row = Areas.GetSaveData(SummonDispatch.Value.AreaId);
                    // Locked or unsaved areas swallow the click, so there is no sound, analytics
                    // event or detail panel.
                    return row != null && row.IsReleased();
                })
                .Subscribe(_ =>
                {
                    AnalyticsManager.SelectContent("ボタン", SummonDispatch.Value.AreaRow().Name);
                    // 派遣遷移
                    if (SummonDispatch.Value.AreaData() != null && !SummonDispatch.Value.AreaData().CanDispatch())
                    {
                        return;
                    }
                    SoundManager.PlaySE("OK", 0);

                    // The panel receives the same property objects, not copies of the value, so
                    // confirming there writes straight into the list's SummonDispatched.
                    DispatchDetail.ShowContentsAsObservable(null)
                        .Subscribe(detail => 
                        {
                            detail.SummonDispatch = SummonDispatch;
                            detail.SummonDispatched = SummonDispatched;
                        });
                });

            SummonDispatch
                .Subscribe(dispatch =>
                {
                    var isOpen = (dispatch.AreaData() != null && dispatch.AreaData().IsReleased());
                    _btnAreas.enabled = isOpen;
                    _frameNormal.SetActive(isOpen);
                    _frameAreasIcon.SetActive(isOpen);
                    _imgRock.SetActive(!isOpen);
                    // Sprite 0 is the open background and sprite 1 the locked one, so the list
                    // needs at least two entries.
                    _imgBackground.sprite = this._spriteBGFrames[isOpen ? 0 : 1];

                    // Locked rows stop here; their name and icon frames were already hidden above.
                    if (!isOpen)
                    {
                        return ;
                    }

                    _txtAreaName.text = dispatch.AreaRow().Name;

                    _txtTypeValue.text = dispatch.AreaRow().Type;
                    _txtTypeValue.color = dispatch.AreaRow().TypeColor();

                    _areasFrame
                        .ToObservable()
                        .Subscribe(img =>
                        {
                            var index = _areasFrame.IndexOf(img);
                            var isExtension =  dispatch.AreaData().IsExtensions(index);
                            // A slot counts as filled when its index is below the number of saved
                            // summons placed in this area, so slots fill from index 0 upward.
                            var match = isExtension && index < SummonCharacters.SaveData().Count(row => row.AreaID == dispatch.AreaId);
                            // Icon 2 marks a filled extension slot, 0 an empty one and 1 a
                            // non-extension slot. With one summon in an area whose slots 0 and 1
                            // are extensions, three frames get icons 2, 0 and 1.
                            img.sprite = _expantionIcons[isExtension ? ( match ? 2 : 0 ) : 1];
                        });

                    _txtTimeValue.text = dispatch.AreaRow().Minute.Times();
                    _txtMoneyValue.text = dispatch.AreaRow().Money.Numbers();
                    // Open areas stay visible but become non-interactable when the area cannot
                    // take another dispatch.
                    _btnAreas.interactable = dispatch.AreaData().CanDispatch();
                });
        }
    }
}
