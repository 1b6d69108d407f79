/*
 * Registers new uids and verifies existing ones against the server, turning each successful reply
 * into an authentication token. Each public method builds a query dictionary and wraps the GET
 * request in Observable.Create. The result therefore arrives as one OnNext followed by
 * OnCompleted, or as OnError when the request or its success check fails. The device platform is
 * reported as Android, iOS or Other. The class keeps no state between calls.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using JALRERA.Manager;
using JALRERA.Utility;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Manager;

namespace _SQ.Scripts.Api
{
    public class Authentication
    {
        private const string UserCheck = "apis/userCheck";
        private const string NewUserRegist = "saveApis/issueUid";
        private const string NewUserRegistForDebug = "saveApis/issueUid";

        public Authentication()
        {
        
        }

        /// <summary>
        /// 新規ユーザー登録
        /// </summary>
        /// <returns>レスポンス</returns>
        public IObservable<AuthenticationToken> NewUserResistAsObservable()
        {
            var param = new Dictionary<string, object>();

            // Debug builds tag the registration with debug=2; other builds send only the os field.
            if (AppSettings.IsDebugBuild)
            {
                param.Add("debug", 2);
            }

            var osName = "Other";
            // The two checks are separate ifs, so a platform that matches neither keeps the value
            // Other.
            if (Application.platform == RuntimePlatform.Android)
            {
                osName = "Android";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                osName = "iOS";
            }
            param.Add("os", osName);

            // The inner subscription is not tied to the returned disposable, so disposing it
            // neither cancels the request nor stops OnNext. A refused registration reaches the
            // observer as OnError.
            return Observable.Create<AuthenticationToken>
                (observer =>
                {
                    // Observable.Create runs this delegate once per subscription, so subscribing
                    // twice sends two registration requests.
                    Method.GetMethodConnectionAsObservable(Method.GetApiURL(NewUserRegist, param)).CheckApiResultSuccessObservable().Subscribe
                        (s =>
                        {
                            // The uid is read from the raw response by ApiUtility.Uid and wrapped
                            // in a fresh AuthenticationToken; no existing token is changed.
                            var uid = ApiUtility.Uid(s);
                            var authToken = new AuthenticationToken(uid);
                            observer.OnNext(authToken);
                            observer.OnCompleted();
                        }, observer.OnError);

                    return Disposable.Create(() => { });
                });
        }

        /// <summary>
        /// テスト用新規ユーザー登録
        /// </summary>
        /// <returns>認証トークン</returns>
        public IObservable<IAuthenticationToken> DebugNewUserResistAsObservable()
        {
            var param = new Dictionary<string, object>();

            // Always marked debug=2 whatever the build type, and it sends no os field.
            // NewUserRegistForDebug is the same path string as NewUserRegist, so only the
            // parameters differ.
            param.Add("debug", 2);

            return Observable.Create<IAuthenticationToken>
                (observer =>
                {
                    Method.GetMethodConnectionAsObservable(Method.GetApiURL(NewUserRegistForDebug, param)).CheckApiResultSuccessObservable().Subscribe
                        (s =>
                        {
                            var uid = ApiUtility.Uid(s);
                            var authToken = new AuthenticationToken(uid);
                            observer.OnNext(authToken);
                            observer.OnCompleted();
                        }, observer.OnError);

                    return Disposable.Create(() => { });
                });
        }

        /// <summary>
        /// ユーザー登録済みか確認
        /// </summary>
        /// <returns>モジュール</returns>
        public IObservable<IAuthenticationToken> UserResistedAsObservable(IAuthenticationToken token)
        {
            // A success response passes the caller's own token back unchanged; a refused check (a
            // uid the server does not know) reaches the observer as OnError.
            var param = token.SetUid();

            // Uses the same platform mapping as registration; here it is sent alongside the uid
            // being checked.
            var osName = "Other";
            if (Application.platform == RuntimePlatform.Android)
            {
                osName = "Android";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                osName = "iOS";
            }
            param.Add("os", osName);

            return Observable.Create<IAuthenticationToken>
                (observer =>
                {
                    Method.GetMethodConnectionAsObservable(Method.GetApiURL(UserCheck, param)).CheckApiResultSuccessObservable().Subscribe
                        (s =>
                        {
                            observer.OnNext(token);
                            observer.OnCompleted();
                        }, observer.OnError);

                    return Disposable.Create(() => { });
                });
        }
    }
}
