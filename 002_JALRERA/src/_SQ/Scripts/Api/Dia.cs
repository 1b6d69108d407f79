/*
 * Fetches one page of Dia history using the uid, language and page number, and hands the caller
 * the reply parsed into DiaHistoryData without storing it in the database.
 */
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;
using PrimeFramework.Utilities.Extends;
using JALRERA.Utility;

namespace _SQ.Scripts.Api
{
	public class Dia 
	{
		const string DiaHistoryGet="apis/getDiaHistory";

		private IAuthenticationToken _authenticationToken;

		public Dia(IAuthenticationToken  authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        /// <summary>
        /// ダイア履歴取得
        /// </summary>
		public IObservable<DiaHistoryData>GetDiaHistoryAsObservable(int page=1) 
		{
            var param=_authenticationToken.SetUid();
            param.Add ("lang",AppData.APP_SETTING_LANG);
            // page defaults to 1, so a caller passing nothing gets the first page; no range check
            // is made here.
            param.Add ("page",page);

            // JsonUtility.FromJson maps the reply string onto DiaHistoryData fields by name.
            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(DiaHistoryGet, param)).CheckApiResultSuccessObservable().Select(JsonUtility.FromJson<DiaHistoryData>);
		}
	}
}
