/*
 * Panel listing legal documents, built on TweenBaseObject. Start sets localized labels through
 * SetTextKey and wires each of the four buttons to open a TermsPanel in the matching style. The
 * show and close animations slide the contents between a local y of 2000 and 100, and iTween calls
 * ShowComplete or CloseComplete on this GameObject when each move ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Manager;
using PrimeFramework.Semantic;
using UniRx;
using UniRx.Triggers;
using TMPro;
using JALRERA.Utility;

namespace JALRERA.UI
{
    public class TermsListPanel : TweenBaseObject<TermsListPanel>
    {
        [SerializeField]
        protected TextMeshProUGUI _txtTitle = null;
        
        [SerializeField]
        protected Button _btnTermsOfService = null;
        [SerializeField]
        protected TextMeshProUGUI _txtTermsOfService = null;

        [SerializeField]
        protected Button _btnPrivacyPolicy = null;
        [SerializeField]
        protected TextMeshProUGUI _txtPrivacyPolicy = null;

        [SerializeField]
        protected Button _btnSpecifiedCommercialTransactionLaw = null;
        [SerializeField]
        protected TextMeshProUGUI _txtSpecifiedCommercialTransactionLaw = null;

        [SerializeField]
        protected Button _btnActOnFundsSettlement = null;
        [SerializeField]
        protected TextMeshProUGUI _txtActOnFundsSettlement = null;

        [SerializeField]
        protected TextMeshProUGUI _txtClose = null;

        protected override void Start()
        {
            base.Start();
            // Each label is looked up by its key, so every text field must be assigned in the
            // inspector.
            _txtTitle.SetTextKey("TermsList");
            _txtTermsOfService.SetTextKey("TermsService");
            _txtPrivacyPolicy.SetTextKey("PrivacyPolicy");
            _txtSpecifiedCommercialTransactionLaw.SetTextKey("SpecifiedCommercialTransactionLaw");
            _txtActOnFundsSettlement.SetTextKey("FundSettlementLaw");
            _txtClose.SetTextKey("Close");

            // 規約押した時のイベント
            _btnTermsOfService
            .OnClickAsObservable()
            .Subscribe(_ => 
            {
                // The empty Subscribe starts the returned observable, and its values are ignored.
                TermsPanel.ShowAsObservable(TermsPanel.Style.TermsOfService).Subscribe();
            });

            // 規約押した時のイベント
            _btnPrivacyPolicy
            .OnClickAsObservable()
            .Subscribe(_ => 
            {
                TermsPanel.ShowAsObservable(TermsPanel.Style.PrivacyPolicy).Subscribe();
            });

            _btnSpecifiedCommercialTransactionLaw
            .OnClickAsObservable()
            .Subscribe(_ => 
            {
                TermsPanel.ShowAsObservable(TermsPanel.Style.SpecifiedCommercialTransactionLaw).Subscribe();
            });

            _btnActOnFundsSettlement
            .OnClickAsObservable()
            .Subscribe(_ => 
            {
                TermsPanel.ShowAsObservable(TermsPanel.Style.ActOnFoundsSettlement).Subscribe();
            });
        }

        protected override void ShowAnimation()
        {
            _animationContents.transform.localPosition = new Vector2(0,2000);
            // Same slide-in as the close move in reverse, but this one also notifies ShowComplete
            // when it ends.
            iTween.MoveTo(_animationContents.gameObject,iTween.Hash("y",100f,"islocal",true,"time",1f,"easeType",iTween.EaseType.easeOutCubic,"oncomplete","ShowComplete","oncompletetarget",gameObject));
        }
        protected override void CloseAnimation()
        {
            // Eases the contents back up to y 2000, then iTween calls CloseComplete.
            iTween.MoveTo(_animationContents.gameObject,iTween.Hash("y",2000f,"islocal",true,"time",1f,"oncomplete","CloseComplete","oncompletetarget",gameObject,"easeType",iTween.EaseType.easeOutCubic));
        }
    }
}
