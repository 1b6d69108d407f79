/*
 * A selectable order row: a toggle bound to one OrdersRow whose name, price and icon are drawn
 * from that row, with the unselected frame shown while the toggle is off.
 */
using UniRx;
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
    public class HellOrderListRow : JALRERA.UI.ContentChildren<HellOrderListRow>
    {
        [SerializeField] Toggle _toggleContents;
        [SerializeField] Image _imgOrder;
        [SerializeField] TextMeshProUGUI _txtOrderName;
        [SerializeField] TextMeshProUGUI _txtOrderPrice;
        [SerializeField] GameObject _unselectedFrame;

        public readonly ReactiveProperty<OrdersRow> OrdersRow = new ReactiveProperty<OrdersRow>();

        public bool IsOn { get { return _toggleContents.isOn; } }

        /// <summary>
        /// Write-only; putting the toggle into the list's group makes selecting one row turn the
        /// others off.
        /// </summary>
        public ToggleGroup ToggleGroup
        {
            set
            {
                _toggleContents.group = value;
            }
        }

        public static IObservable<HellOrderListRow> CreateAsObservable(OrdersRow ordersRow)
        {
            return CreateAsObservable()
                .Do(row => row.OrdersRow.SetValueAndForceNotify(ordersRow));
        }

        void Start()
        {
            // Skip(1) drops the current value emitted on subscribe, so sound and analytics fire
            // only on real changes.
            _toggleContents.OnValueChangedAsObservable()
                .Skip(1)
                .Subscribe(isOn => 
                {
                    if(isOn)
                    {
                        AnalyticsManager.SelectContent("注文選択", OrdersRow.Value.Name);
                        SoundManager.PlaySE("Select", 0);
                    }
                    _unselectedFrame.SetActive(!isOn);
                });

            // Selection through selectedObserver flips the toggle, which then runs the handler
            // above.
            selectedObserver
                .Subscribe(_ => _toggleContents.isOn = !_toggleContents.isOn);

            OrdersRow
                .Subscribe(ordersRow =>
                {
                    _txtOrderName.text = ordersRow.Name;
                    _txtOrderPrice.text = ordersRow.Money.Numbers();

                    _imgOrder.LoadingSprite("orders", ordersRow.IconName);
                });
        }
    }
}
