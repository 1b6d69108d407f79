/*
 * Requests ranking data for one character with a dialog-wrapped GET that carries the uid, the
 * character id, the ranking type's display name and a date type. It then checks the API result and
 * parses the JSON into RankingData.
 */
using System;
using JALRERA.Games;
using JALRERA.Manager;
using _SQ.Scripts.Api.Utility;
using UniRx;
using UnityEngine;
using JALRERA.Utility;

namespace _SQ.Scripts.Api
{
    public class NotApiSuccessfulException : System.Exception
    {
    }

    public class Ranking
    {

        private const string GetRankingData = "apis/getRanking";
        private IAuthenticationToken _authenticationToken;

        public Ranking(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        public IObservable<RankingData> GetRankingDataAsObservable(int characterId,
            ApiParam.CustomerRankingType type, int date_type = 1)
        {
            var param = ApiParam.SetUid(_authenticationToken);
            param.Add("character_id", characterId);
            param.Add("type", ApiParam.DisplayName(type));
            param.Add("date_type", date_type);
            // The response must pass the API success check before it is parsed; a failed check
            // never reaches JsonUtility.
            return Http.Method.GetMethodConnectionAsObservable(Http.Method.GetApiURL(GetRankingData, param))
                .CheckApiResultSuccessObservable().Select(JsonUtility.FromJson<RankingData>);
        }
    }
}
