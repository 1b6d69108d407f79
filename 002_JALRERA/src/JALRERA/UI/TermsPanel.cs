using System;
using UnityEngine;
using UniRx;
using TMPro;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.UI
{
    /// <summary>
    /// Shows one legal document (its title and text from the text keys of its Style) above the
    /// dialogs.
    /// </summary>
    public class TermsPanel : TweenBaseObject<TermsPanel>
    {
        public enum Style
        {
            TermsOfService,
            PrivacyPolicy,
            SpecifiedCommercialTransactionLaw,
            ActOnFoundsSettlement
        }

        [SerializeField]
        protected TextMeshProUGUI _txtTitle = null;
        [SerializeField]
        protected TextMeshProUGUI _txtDetail = null;
        [SerializeField]
        protected TextMeshProUGUI _txtClose = null;

        /// <summary>
        /// Shows the document; emits nothing and completes when the panel has closed.
        /// </summary>
        public static IObservable<Unit> ShowAsObservable(Style style)
        {
            return ShowContentsAsObservable(UIManager.SystemUiRectTransform)
                .Do(panel => panel.ContentsUpdate(style))
                .AsUnitObservable()
                .IgnoreElements();
        }

        protected override void Start()
        {
            base.Start();
            _txtClose.SetTextKey("Close");
        }

        /// <summary>
        /// The title keys are the ones TermsListPanel shows; the text key is the title key +
        /// "Detail".
        /// </summary>
        private void ContentsUpdate(Style style)
        {
            string key = TitleKey(style);
            _txtTitle.SetTextKey(key);
            _txtDetail.SetTextKey(key + "Detail");
        }

        private static string TitleKey(Style style)
        {
            switch (style)
            {
                case Style.PrivacyPolicy: return "PrivacyPolicy";
                case Style.SpecifiedCommercialTransactionLaw: return "SpecifiedCommercialTransactionLaw";
                case Style.ActOnFoundsSettlement: return "FundSettlementLaw";
                default: return "TermsService";
            }
        }
    }
}
