/*
 * Displays one credit product and forwards its purchase. CreateAsObservable builds a row and,
 * before passing it on, sets the product to show and the shared selection property the parent
 * screen listens to. Clicking buy, or a selection signal, writes this row's product into that
 * property.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using PrimeFramework.Semantic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class CreditListRow : ContentChildren<CreditListRow>
    {
        [SerializeField] Image _imgBackground = null;
        [SerializeField] Image _imgIcon = null;

        [SerializeField] TextMeshProUGUI _txtValue = null;
        [SerializeField] TextMeshProUGUI _txtTitle = null;
        [SerializeField] TextMeshProUGUI _txtDescription = null;

        [SerializeField] TextMeshProUGUI _txtPrice = null;

        [SerializeField] Image _imgRibbon = null;

        [SerializeField] Button _btnPurchase = null;
        [SerializeField] TextMeshProUGUI _txtPurchase = null;

        public readonly ReactiveProperty<DiasRow> DiasRow = new ReactiveProperty<DiasRow>();

        ReactiveProperty<DiasRow> SelectedDia;

        public static IObservable<CreditListRow> CreateAsObservable(DiasRow diasRow, ReactiveProperty<DiasRow> selectedDia)
        {
            // Do runs before downstream subscribers, so a row already holds its product and
            // selection property when the caller places it.
            return CreateAsObservable()
                .Do(row => {
                    row.DiasRow.SetValueAndForceNotify(diasRow);
                    row.SelectedDia = selectedDia;
                });
        }

        void Start()
        {
            _txtPurchase.SetTextKey("Buy");

            targetObject = _btnPurchase.gameObject;

            _btnPurchase.OnClickAsObservable()
                .Subscribe(_ => {
                    SoundManager.PlaySE("OK");
                    SelectedDia.SetValueAndForceNotify(DiasRow.Value);
                });

            // A selection signal simulates a button click, so it plays the same sound and sets the
            // same selection as a tap.
            selectedObserver
                .Subscribe(_ => _btnPurchase.onClick.Invoke());

            DiasRow
                .Subscribe(diasRow => {
                    _txtTitle.SetTextKeyFormat("SoulStoneDisp", diasRow.Count.ToString());

                    _txtDescription.text = $"{diasRow.Description}";

                    _txtPrice.SetTextKeyFormat("DispPrice", diasRow.Price.Numbers().ToString());

                    _txtValue.text = $"×{diasRow.Count}";

                    _imgIcon.LoadingSprite("credits", diasRow.ID);

                    // The ribbon is only ever switched on here; a product without a label leaves
                    // it in whatever state the prefab has.
                    if (!string.IsNullOrEmpty(diasRow.Label))
                    {
                        _imgRibbon.gameObject.SetActive(true);
                        _imgRibbon.LoadingSprite("credits", diasRow.Label);
                    }
                })
                .AddTo(this);
        }
    }
}
