/*
 * Draws from a gacha of the chosen type and returns the ID of the drawn summon. The POST reply is
 * checked by CheckGachaApiResultSuccessObservable, then applied both to BaseData and to a per-call
 * UserSummonGachaData that exposes the ID. When the stream completes, the local UserSummonData
 * list either gets a level increase on an existing entry for that ID or gains a new entry.
 */
using System;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities.Extends;
using JALRERA.Games;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class Gacha
    {
        //URLPath
        private const string GachaApiPath = "saveApis/getGachaApi";
    
        /// <summary>
        /// The explicit values are what the gacha_type field is built from via ToInt, so
        /// renumbering members changes the request.
        /// </summary>
        public enum GachaType
        {
            /// <summary>ダイヤガチャ</summary>
            Dia = 1,
            /// <summary>チケットガチャ</summary>
            Ticket = 2,
            /// <summary>フリーガチャ</summary>
            Free = 3
        }

        private IAuthenticationToken _authenticationToken;

        public Gacha(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        /// <summary>
        /// 生み出すAPI.
        /// </summary>
        public IObservable<int> GetGachaDataAsObservable(GachaType gachaType)
        {
            const string path = GachaApiPath;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("gacha_type", gachaType.ToInt());

            // Created fresh for each call and filled by its own JsonConvertAsObservable. Its ID is
            // read only after WhenAll, once parsing has finished.
            var userSummonData = new UserSummonGachaData();

            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckGachaApiResultSuccessObservable().SelectMany
            (s =>              
             {
                return Observable.WhenAll
                (Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                 userSummonData.JsonConvertAsObservable(s));
            }).Select(_ =>
            {
                // Projects the WhenAll result to the parsed ID, which is the single value the
                // caller receives.
                return userSummonData.ID;
            }).DoOnCompleted(() =>
             {
                 // DoOnCompleted runs after the ID has been emitted, so OnNext handlers still see
                 // the list before this change. For example, a row with SummonID 5 at Level 2
                 // becomes Level 3 when ID 5 is drawn.
                 var userSummonDataRow = Database.Instance.SaveData.UserSummonData.Find(data => data.SummonID == userSummonData.ID);

                 if (userSummonDataRow != null)
                 {
                     var data = Database.Instance.SaveData.UserSummonData.Find(row => row.SummonID == userSummonData.ID);
                     data.Level++;
                 }
                 else
                 {
                     // An ID with no existing row, such as 7, is appended with Level 1.
                     Database.Instance.SaveData.UserSummonData.Add(new UserSummonDataRow
                     {
                         SummonID = userSummonData.ID,
                         Level = 1
                     });     
                 }
             });
        }
     }
}
