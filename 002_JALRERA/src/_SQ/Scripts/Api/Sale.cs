/*
 * Fetches a sales event's graph data with a GET carrying the uid and the event id, then parses the
 * checked response into CharaGraphData with JsonUtility.
 */
using System;
using JALRERA.Games;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class Sale
    {
        private const string EventGraphData = "SalesEvents/getSalesEventApi";

        private IAuthenticationToken _authenticationToken;

        public Sale(IAuthenticationToken authenticationToken) { _authenticationToken = authenticationToken; }

        /// <summary>
        /// When no event id is passed, event 1 is requested.
        /// </summary>
        public IObservable<CharaGraphData> GetSalesEventDataAsObservable(int event_id = 1)
        {
            var param = ApiParam.SetUid(_authenticationToken);
            param.Add("event_id", event_id);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(EventGraphData, param))
                .CheckApiResultSuccessObservable()
                .Select(JsonUtility.FromJson<CharaGraphData>);
        }
    }
}
