/*
 * Fetches the game's master data with a dialog-wrapped GET that sends the app bundle version and
 * language as query parameters. The raw JSON is parsed with JsonUtility without any API success
 * check. A null parse result is reported as a ValidationErrorException instead of being emitted.
 */
using System;
using JALRERA.Games;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using JALRERA.Utility;

namespace _SQ.Scripts.Api
{
    /// <summary>
    /// Carries no data; its type alone signals that the master data response could not be turned
    /// into an object.
    /// </summary>
    public class ValidationErrorException : Exception
    {
    }

    public class MasterData
    {
        private const string GetMasterData = "apis/getMasterData";
        private IAuthenticationToken _authenticationToken;

        public MasterData(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        public IObservable<JALRERA.Games.MasterData> GetMasterDataObservable()
        {
            var param = ApiParam.Empty;
            param.Add("app_ver", AppData.APP_BUNDLE_VERSION);
            param.Add("lang", AppData.APP_SETTING_LANG);
            
            return Observable.Create<JALRERA.Games.MasterData>(observer =>
            {
                return Http.Method.GetMethodConnectionAsObservable(Http.Method.GetApiURL(GetMasterData, param))
                    .Subscribe(s =>
                    {
                        var result = JsonUtility.FromJson<JALRERA.Games.MasterData>(s);
                        // A null result ends the sequence with an error, so subscribers never
                        // receive a null MasterData.
                        if (result == null)
                        {
                            observer.OnError(new ValidationErrorException());
                            return;
                        }

                        observer.OnNext(result);
                        observer.OnCompleted();
                    }, observer.OnError)
                    ;
            });
        }
    }
}
