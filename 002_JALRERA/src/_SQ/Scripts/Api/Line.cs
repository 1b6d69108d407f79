/*
 * Links the current account to a LINE user id on the server and restores an account from that id.
 * Restoration posts the LINE id and the device OS and takes the uid from the successful response.
 * It writes that uid into the shared authentication token, re-runs authentication through the API
 * module, and only afterwards emits the updated token.
 */
using System;
using _SQ.Scripts.Api.Utility;
using _SQ.Scripts.Manager;
using JALRERA.Manager;
using UniRx;
using UnityEngine;

namespace _SQ.Scripts.Api
{
    // 引き継ぎ
    public class Line
    {
        private const string LINELoginBackup = "LineLogins/backup";
        private const string LINELoginRestoration = "LineLogins/restoration";
        private IAuthenticationToken _authenticationToken;

        public Line(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        public IObservable<Unit> LINELoginBackupAsObservable(string lineId)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("line_uid", lineId);

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(LINELoginBackup), form)
                .CheckApiResultSuccessObservable().AsUnitObservable();
        }

        public IObservable<IAuthenticationToken> LINELoginRestorationAsObservable(string lineId)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("line_uid", lineId);
            // Any platform besides Android and iPhone reports its OS as "Other".
            var os = "Other";
            if (Application.platform == RuntimePlatform.Android) os = "Android";
            if (Application.platform == RuntimePlatform.IPhonePlayer) os = "iOS";
            form.AddField("os", os);

            return Observable.Create<IAuthenticationToken>(observer =>
            {
                return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(LINELoginRestoration), form)
                    .CheckApiResultSuccessObservable()
                    .Subscribe(s =>
                    {
                        // HEAD部分の更新
                        var uid = ApiUtility.Uid(s);
                        // The uid is updated before AuthAsObservable(true) runs, so authentication
                        // happens after the token already holds the restored uid.
                        _authenticationToken.UpdateUid(uid);

                        // 引き継ぎ後の認証
                        ApiManager.GetApiModule.SelectMany(module => module.AuthAsObservable(true))
                            .Subscribe(__ =>
                            {
                                // The token is emitted only after authentication succeeds. A
                                // failure in either the restore request or the authentication is
                                // passed to observer.OnError.
                                observer.OnNext(_authenticationToken);
                                observer.OnCompleted();
                            }, observer.OnError);
                    }, observer.OnError);
            });
        }
    }
}
