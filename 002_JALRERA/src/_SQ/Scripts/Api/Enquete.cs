/*
 * Reads enquete master data and the user's enquete state, and saves a user's enquete choice, each
 * through Method with a success check. The two read calls return parsed objects and leave the
 * database alone. The two save calls post identical fields to the same endpoint and differ only in
 * what they do with the reply.
 */
using System;
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class Enquete
    {
        private const string SaveEnquete = "saveApis/saveEnquete";
        private const string GetMasterEnqueteData = "masterApis/getEnqueteData";
        private const string GetUserEnqueteData = "userApis/getEnqueteUserData";

        private IAuthenticationToken _authenticationToken;

        public Enquete(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        /// <summary>
        /// The master list request carries no uid, only the path.
        /// </summary>
        public IObservable<Enquetes> GetMasterEnqueteAsObservable()
        {
            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(GetMasterEnqueteData)).CheckApiResultSuccessObservable().Select(JsonUtility.FromJson<Enquetes>);
        }

        /// <summary>
        /// Unlike the master call, this one passes the uid dictionary. Its reply is parsed with
        /// JsonUtility into UserEnqueteData.
        /// </summary>
        public IObservable<UserEnqueteData> GetUserEnqueteAsObservable()
        {
            var param = _authenticationToken.SetUid();

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(GetUserEnqueteData, param)).CheckApiResultSuccessObservable().Select(JsonUtility.FromJson<UserEnqueteData>);
        }

        /// <summary>
        /// Sends the same form to the same endpoint as SaveUserEnqueteAsObservable, but hands back
        /// the raw response string. Nothing in the database is updated, so the caller must handle
        /// the reply.
        /// </summary>
        public IObservable<string> saveUserEnqueteAtAsObservable(int enqueteId, int dispFlg)
        {
            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("enquete_id", enqueteId);
            form.AddField("disp_flg", dispFlg);

            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(SaveEnquete), form).CheckApiResultSuccessObservable();
        }

        public IObservable<Unit> SaveUserEnqueteAsObservable(int enqueteId, int dispFlg)
        {
            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("enquete_id", enqueteId);
            form.AddField("disp_flg", dispFlg);

            // Here the reply refreshes BaseData, UserEnqueteData and UserPresentBoxData, and Unit
            // is emitted after all three complete.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(SaveEnquete), form).CheckApiResultSuccessObservable().SelectMany
                (
                    s =>
                    {
                        return Observable.WhenAll(Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s), Database.Instance.SaveData.UserEnqueteData.JsonConvertAsObservable(s), Database.Instance.SaveData.UserPresentBoxData.JsonConvertAsObservable(s)).AsUnitObservable();
                    });
        }
    }
}
