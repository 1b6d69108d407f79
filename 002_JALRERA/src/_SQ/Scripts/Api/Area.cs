/*
 * Wraps the area and dispatch server endpoints. Each method builds either a GET query from the
 * token's uid dictionary or a POST WWWForm carrying the uid, sends it through Method, and passes
 * the reply through CheckApiResultSuccessObservable. All but the area-list call then feed the
 * response string into one or more Database.Instance.SaveData tables, combining them with
 * Observable.WhenAll when there are several. The caller's Unit therefore arrives only after those
 * tables have taken their part of the reply. The only state is the token given to the constructor,
 * which every request reads.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;
using PrimeFramework.Utilities.Extends;
using JALRERA.Utility;

namespace _SQ.Scripts.Api
{
    public class Area
    {
        //Path
        private const string AreaListPath = "areaApis/getAreaMaster";
        private const string BuyAreaPath = "areaApis/buyArea";
        private const string SumonDispatchPath = "areaApis/summonDispatch";
        private const string SumonDispatchComplete = "areaApis/summonDispatchComp";
        private const string SumonDispatchAllComplete = "areaApis/summonDispatchAllComp";
        private const string UseDispatchItemPath = "areaApis/useDispatchItem";

        /// <summary>
        /// Supplies the uid for every request. It is read each time a method builds its parameters,
        /// so a uid change on this token object shows up in later calls.
        /// </summary>
        private IAuthenticationToken _authenticationToken;

        public Area(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        // <summary>
        /// エリアリスト取得API
        /// </summary>
        public IObservable<Unit> GetAreaListAsObservable(string appVersion)
        {
            const string path = AreaListPath;
            // SetUid yields a dictionary already holding the uid. app_ver and lang are added to
            // it, and the whole dictionary is handed to GetApiURL together with the path.
            var param = _authenticationToken.SetUid();

            param.Add("app_ver", AppData.APP_BUNDLE_VERSION);
            param.Add("lang", AppData.APP_SETTING_LANG);

            // The reply is only checked for success and reduced to Unit; nothing from it is stored
            // here.
            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(path, param)).CheckApiResultSuccessObservable().AsUnitObservable();
        }

        /// <summary>
        /// エリア購入
        /// </summary>
        public IObservable<Unit> BuyAreaDataAsObservable(int areaId)
        {
            const string path = BuyAreaPath;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("area_id", areaId);
            
            // The SelectMany selector runs only for a response that passes the success check, so a
            // refused purchase never reaches the BaseData or UserAreaData conversion.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckApiResultSuccessObservable().SelectMany
                (s =>
                {
                    // Both tables parse the same response string s. WhenAll subscribes to both,
                    // and the resulting Unit is emitted after both conversions have completed.
                    return Observable.WhenAll
                    (Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                     Database.Instance.SaveData.UserAreaData.JsonConvertAsObservable(s)).AsUnitObservable();
                });
        }

        /// <summary>
        /// 派遣実行
        /// </summary>
        public IObservable<Unit> SummonDispatchAsObservable(SummonDispatchData dispatch)
        {
            // Wraps a single dispatch in a one-element list so the request has the same shape as a
            // multi-dispatch call.
            var dispatches = new List<SummonDispatchData>();
            dispatches.Add(dispatch);
            return SummonDispatchAsObservable(dispatches);
        }

        /// <summary>
        /// 派遣実行
        /// </summary>
        public IObservable<Unit> SummonDispatchAsObservable(List<SummonDispatchData> dispatches)
        {
            const string path = SumonDispatchPath;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            // The whole batch goes out as one JSON string in the single Dispatch form field, so
            // two dispatches still make one request.
            string json = JsonHelper.ToJson(dispatches.ToArray());
            Debug.Log(json);
            form.AddField("Dispatch", json);

            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckApiResultSuccessObservable().SelectMany
                (s =>
                {
                    // Only UserSummonData is rebuilt from this reply; BaseData is left as it was.
                    return Database.Instance.SaveData.UserSummonData.JsonConvertAsObservable(s);
                }).AsUnitObservable();
        }

        /// <summary>
        /// 派遣終了
        /// </summary>
        public IObservable<Unit> SummonDispatchCompleteAsObservable(int suumonId)
        {
            const string path = SumonDispatchComplete;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("summon_id", suumonId);

            // Ending one dispatch refreshes both BaseData and UserSummonData from the reply. The
            // dispatch is identified only by summon_id.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckApiResultSuccessObservable().SelectMany
            (s =>
            {
                return Observable.WhenAll
                (Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                 Database.Instance.SaveData.UserSummonData.JsonConvertAsObservable(s));
            }).AsUnitObservable();
        }

        /// <summary>
        /// 派遣終了(全て)
        /// </summary>
        public IObservable<Unit> SummonDispatchAllCompleteAsObservable()
        {
            const string path = SumonDispatchAllComplete;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);

            // Reply handling matches the single completion, but the form carries just the uid, so
            // no particular dispatch is named in the request.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckApiResultSuccessObservable().SelectMany
            (s =>
            {
                return Observable.WhenAll
                (Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                 Database.Instance.SaveData.UserSummonData.JsonConvertAsObservable(s));
            }).AsUnitObservable();
        }

        /// <summary>
        /// 派遣アイテム使用
        /// </summary>
        public IObservable<Unit> UseDispatchItemAsObservable(int suumonId)
        {
            const string path = UseDispatchItemPath;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("summon_id", suumonId);

            // Using a dispatch item refreshes UserItemData instead of BaseData, alongside
            // UserSummonData.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckApiResultSuccessObservable().SelectMany
            (s =>
            {
                return Observable.WhenAll
                (Database.Instance.SaveData.UserItemData.JsonConvertAsObservable(s),
                 Database.Instance.SaveData.UserSummonData.JsonConvertAsObservable(s));
            }).AsUnitObservable();
        }
    }
}
