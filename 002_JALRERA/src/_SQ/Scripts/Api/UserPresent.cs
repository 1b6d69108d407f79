/*
 * Reads and claims the items in the user's present box. A fetch writes only the present box
 * section of the local save data. A claim posts the uid and, optionally, a single present id, then
 * refreshes the base, present box and item sections from the reply.
 */
using System;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using Database = JALRERA.Manager.Database;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class UserPresent
    {
        private const string GetUserPresent = "userApis/getPresentUserData";

        private const string ReceivePresents = "saveApis/receiptPresents";

        private IAuthenticationToken _authenticationToken;

        public UserPresent(IAuthenticationToken authenticationToken) { _authenticationToken = authenticationToken; }

        /// <summary>
        /// プレゼントデータの取得
        /// </summary>
        public IObservable<Unit> FetchCurrentPresentDataAsObservable()
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(GetUserPresent, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => Observable.WhenAll(
                    Database.Instance.SaveData.UserPresentBoxData.JsonConvertAsObservable(s)).AsUnitObservable());
        }

        /// <summary>
        /// プレゼントを受け取る(presentIdを指定しない場合は全て受け取る)
        /// </summary>
        public IObservable<Unit> ReceivePresentAsObservable(int presentId = 0)
        {
            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            // A zero or negative id leaves present_id out of the form. For example,
            // ReceivePresentAsObservable() sends only the uid, while ReceivePresentAsObservable(5)
            // sends the uid and present_id 5.
            if (presentId > 0)
            {
                form.AddField("present_id", presentId);
            }

            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(ReceivePresents), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s => Observable.WhenAll(
                                Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                                Database.Instance.SaveData.UserPresentBoxData.JsonConvertAsObservable(s),
                                Database.Instance.SaveData.UserItemData.JsonConvertAsObservable(s))
                            .AsUnitObservable());
        }
    }
}
