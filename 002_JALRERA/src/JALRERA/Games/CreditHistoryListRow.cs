/*
 * Renders one history entry whenever its data property is set: the title, then the date and time
 * on one line, then a description that uses the entry's contents as a format string. The {0}
 * placeholder is filled with a name from the item, present or avatar master, the area master, or
 * the character master, depending on which of the entry's ids are set. When none of them is set,
 * the contents are appended unformatted.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class CreditHistoryListRow : ContentChildren<CreditHistoryListRow>
    {
        [SerializeField] TextMeshProUGUI _txtTitle = null;
        [SerializeField] TextMeshProUGUI _txtContents = null;

        [SerializeField] TextMeshProUGUI _txtToll = null;
        [SerializeField] TextMeshProUGUI _txtFree = null;

        public ReactiveProperty<DiaHistoryData.HistoryData> DiaHistoryDataProperty = new ReactiveProperty<DiaHistoryData.HistoryData>();

        void Start()
        {
            DiaHistoryDataProperty
                .Subscribe(diaHistoryData => {
                    _txtTitle.text = diaHistoryData.title;
                    _txtContents.text = diaHistoryData.days + " " + diaHistoryData.create_time + "\n";

                    var isPlainText = true;

                    if (!diaHistoryData.IsItemEmpty())
                    {
                        // When the item master has no match for the id, the lookup falls back to
                        // presents and then to avatars.
                        var item = Items.FindMaster(diaHistoryData.item_id);

                        if (item != null)
                        {
                            _txtContents.text += string.Format(diaHistoryData.contents, item.Name);
                        }
                        else
                        {
                            var present = Presents.FindMaster(diaHistoryData.item_id);

                            if (present != null)
                            {
                                _txtContents.text += string.Format(diaHistoryData.contents, present.Name);
                            }
                            else
                            {
                                var avatar = Avatars.FindMaster(diaHistoryData.item_id);

                                _txtContents.text += string.Format(diaHistoryData.contents, avatar.Name);
                            }
                        }

                        // Each branch that applies appends its own formatted copy, so an entry
                        // with both an item id and an area id shows the contents twice, once per
                        // name.
                        isPlainText = false;
                    }

                    if (!diaHistoryData.IsAreaEmpty())
                    {
                        var areaRow = Areas.FindMaster(diaHistoryData.area_id);

                        _txtContents.text += string.Format(diaHistoryData.contents, areaRow.Name);

                        isPlainText = false;
                    }

                    if (!diaHistoryData.IsCharaEmpty())
                    {
                        var charaRow = Characters.FindMaster(diaHistoryData.character_id);

                        _txtContents.text += string.Format(diaHistoryData.contents, charaRow.Name);

                        isPlainText = false;
                    }

                    if (isPlainText)
                    {
                        _txtContents.text += diaHistoryData.contents;
                    }

                    // The "#,0" format adds group separators and keeps a single zero: 1234 shows
                    // as 1,234 and 0 shows as 0.
                    _txtToll.text = diaHistoryData.toll.ToString("#,0");
                    _txtFree.text = diaHistoryData.free.ToString("#,0");
                });
        }
    }
}
