/*
 * One entry of the area list: it shows an area's name and type plus one of three states, which are
 * its release price in money, its extension price in dia, or an empty max-expanded state. Pressing
 * the entry opens AreaDetail. The display is driven only by the AreaRow property, so any
 * notification on it, including one from AreaDetail after a purchase, redraws the row from current
 * save data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JALRERA.Games
{
    public class AreaListRow : JALRERA.UI.ContentChildren<AreaListRow>
    {
        [SerializeField] private Button _btnContents = null;

        [SerializeField] private Image _imgBackground = null;
        [SerializeField] private List<Sprite> _spriteBGFrames = null;
        [SerializeField] private TextMeshProUGUI _txtName = null;
        [SerializeField] private TextMeshProUGUI _txtTypeValue = null;
        [SerializeField] private TextMeshProUGUI _txtStatus = null;
        [SerializeField] private GameObject _frameAreasIcon = null;
        [SerializeField] private List<Sprite> _expantionIcons = null;
        [SerializeField] private List<Image> _areasFrame = null;

        [Header("Money")]
        [SerializeField] private GameObject _frameMoney = null;
        [SerializeField] private TextMeshProUGUI _txtMoneyValue = null;

        [Header("Dia")]
        [SerializeField] private GameObject _frameDia = null;
        [SerializeField] private TextMeshProUGUI _txtDiaValue = null;

        [Header("Empty")]
        [SerializeField] private GameObject _frameEmpty = null;

        public readonly ReactiveProperty<AreaRow> AreaRow = new ReactiveProperty<AreaRow>();

        /// <summary>
        /// Wraps the base creation and pushes the area with a forced notification, so the row draws
        /// even if the same AreaRow is already set.
        /// </summary>
        public static IObservable<AreaListRow> CreateAsObservable(AreaRow areaRow)
        {
            return CreateAsObservable()
                .Do(row =>
                {
                    row.AreaRow.SetValueAndForceNotify(areaRow);
                });
        }

        void Start()
        {
            // Select input replays a button click, and that click still passes through the enabled
            // check below.
            selectedObserver
                .Subscribe(_ =>
                {
                    _btnContents.onClick.Invoke();
                });
            
            // Clicks count only while the button component is enabled; interactable is not checked
            // here.
            _btnContents
                .OnClickAsObservable()
                .Where(_ => _btnContents.enabled)
                .Subscribe(_ =>
                {
                    AnalyticsManager.SelectContent("ボタン", AreaRow.Value.Name);
                    SoundManager.PlaySE("OK");

                    AreaDetail
                        .ShowContentsAsObservable()
                        .Subscribe(areaDetail =>
                        {
                            // Hands over this row's own ReactiveProperty instance rather than just
                            // its value, so AreaDetail's re-notification after a purchase redraws
                            // this row too.
                            areaDetail.AreaRow = AreaRow;
                            areaDetail.OnCloseComplete += () =>
                                {
                                    AnalyticsManager.ContentScreen("エリア解放", nameof(AreaList));
                                };
                        });
                });

            // Null values are skipped, so a newly created row draws nothing until
            // CreateAsObservable sets its area.
            AreaRow
                .Where(area => area != null)
                .Subscribe(area =>
                {
                    var areaData = Areas.GetSaveData(area.ID);

                    _txtName.text = area.Name;
                    _txtTypeValue.text = area.Type;
                    _txtTypeValue.color = area.TypeColor();

                    // No save data counts as unreleased, which leads to the money price.
                    var isExpantion = areaData?.IsReleased() ?? false;
                    var isMaxExpansion = false;
                    if (isExpantion)
                    {
                        isMaxExpansion = areaData.IsMaxExpansion();
                        if (isMaxExpansion)
                        {
                            _txtStatus.SetTextKey("MaxExpanded");
                        }
                        else
                        {
                            _txtDiaValue.text = area.Extension.Numbers();
                        }
                        _areasFrame
                            .ToObservable()
                            .Subscribe(img =>
                            {
                                // Sprite 0 where IsExtensions holds for the icon's list index,
                                // sprite 1 elsewhere.
                                img.sprite = _expantionIcons[areaData.IsExtensions(_areasFrame.IndexOf(img)) ? 0 : 1];
                            });
                    }
                    else
                    {
                        _txtMoneyValue.text = area.Release.Numbers();
                    }
                    // Exactly one price frame is visible: an unreleased area shows money, a
                    // released but not maxed area shows dia, and a maxed area, which is always
                    // released, shows the empty frame with background sprite 1.
                    _frameAreasIcon.SetActive(isExpantion);
                    _frameDia.SetActive(!isMaxExpansion && isExpantion);
                    _frameMoney.SetActive(!isMaxExpansion && !isExpantion);
                    _frameEmpty.SetActive(isMaxExpansion);
                    _imgBackground.sprite = _spriteBGFrames[isMaxExpansion ? 1 : 0];
                });
        }
    }
}
