/*
 * Lists the orders found for the current character as toggles in one group. Once Enter is pressed,
 * the panel closes and then publishes the chosen order through SelectedOrderProperty.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games.UI
{
    public class HellOrderList : JALRERA.UI.BaseListContents<HellOrderList>
    {
        [Header("Contents")]
        [SerializeField] TextMeshProUGUI _txtTitle;
        [SerializeField] Button _btnEnter;
        [SerializeField] TextMeshProUGUI _txtEnter;

        [SerializeField]
        ToggleGroup _toggleGroup;

        public readonly ReactiveProperty<OrdersRow> SelectedOrderProperty = new ReactiveProperty<OrdersRow>();

        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("Trade");
            _txtEnter.SetTextKey("Trade");

            // Polls the group every frame; DistinctUntilChanged writes interactable only when the
            // on/off state flips, so Enter stays disabled until some order is chosen.
            this.UpdateAsObservable()
                .Select(_ => _toggleGroup.AnyTogglesOn())
                .DistinctUntilChanged()
                .Subscribe(anyOn => _btnEnter.interactable = anyOn);

            CloseButtonEnable.SetValueAndForceNotify(true);

            _btnEnter
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    AnalyticsManager.SelectContent("ボタン", "注文確定");
                    SoundManager.PlaySE("TalkSelected", 0);

                    // アニメーションアウトの再生時に選択した注文を代入
                    OnCloseObservable
                        .DoOnCompleted(() => SelectedOrderProperty.SetValueAndForceNotify(_toggleGroup.ActiveToggles().First().GetComponentInChildren<HellOrderListRow>().OrdersRow.Value))
                        .Subscribe();

                    Dismiss();
                });

            // Old rows are removed before one row per order is created and joined to the shared
            // toggle group.
            _rectContentsParent.RemoveChildrens();
            Orders
                .FindAllWithCurrentCharaceter()
                .ToObservable()
                .SelectMany(HellOrderListRow.CreateAsObservable)
                .Subscribe(row =>
                {
                    row.ToggleGroup = _toggleGroup;
                    this.SetScrollContents(row, null);
                });
        }
    }
}
