/*
 * Keeps the header's money, dia, character-ticket and gacha-ticket displays in step with the save
 * data by polling it every frame. Each stream skips frames while SaveData is null.
 * DistinctUntilChanged lets the UI update only when a value actually changes. All four
 * subscriptions are tied to this component's lifetime through AddTo.
 */
using System.Collections.Generic;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class Header : JALRERA.UI.ContentChildren<Header>
    {
        [SerializeField] private TextMeshProUGUI _txtMoneyValue;
        [SerializeField] private TextMeshProUGUI _txtDiaValue;
        [SerializeField] private TextMeshProUGUI _txtGachaValue;

        [SerializeField] private List<RawImage> _imgTikets;

        private void Start()
        {
            this.UpdateAsObservable()
                .Where(_ => Database.Instance.SaveData != null)
                .Select(_ => Database.Instance.SaveData.BaseData.Money).DistinctUntilChanged()
                .Select(x => x.Numbers())
                .Subscribe(txt => _txtMoneyValue.text = txt)
                .AddTo(this);

            // Free and paid dia are summed, so the header shows a single dia total, and a change
            // in either part triggers an update.
            this.UpdateAsObservable()
                .Where(_ => Database.Instance.SaveData != null)
                .Select(_ => Database.Instance.SaveData.BaseData.DiaFree + Database.Instance.SaveData.BaseData.DiaToll)
                .DistinctUntilChanged()
                .Select(x => x.Numbers())
                .Subscribe(txt => _txtDiaValue.text = txt)
                .AddTo(this);

            this.UpdateAsObservable()
                .Where(_ => Database.Instance.SaveData != null)
                .Select(_ => Database.Instance.SaveData.BaseData.CharacterTicket)
                .DistinctUntilChanged()
                .Subscribe(ticket =>
                {
                    // Lights ticket images up to the count. With five images and a ticket value of
                    // 2, indices 0 and 1 turn white and indices 2 to 4 turn gray.
                    _imgTikets.ForEach(img => img.color = _imgTikets.IndexOf(img) < ticket ? Color.white : Color.gray);
                })
                .AddTo(this);

            this.UpdateAsObservable()
                .Where(_ => Database.Instance.SaveData != null)
                .Select(_ => Database.Instance.SaveData.BaseData.GachaTicket)
                .DistinctUntilChanged()
                .Select(x => x.Numbers())
                .Subscribe(txt => _txtGachaValue.text = txt)
                .AddTo(this);
        }
    }
}
