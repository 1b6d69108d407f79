/*
 * Creates a password-protected backup of the current account and restores an account from a backup
 * code. Both requests send the password as Base64 of its UTF-8 bytes through ToBase64. Restoration
 * writes the returned uid into the held token and re-runs authentication through ApiManager before
 * reporting success. Callers therefore receive the same token object, already switched to the
 * restored uid.
 */
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using System;
using System.Text;
using UniRx;
using UnityEngine;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Manager;

namespace _SQ.Scripts.Api
{
    public class BackUp
    {
        //URLPath
        private const string AddBackUp = "saveApis/addBackup";
        private const string RestorationBackUp = "saveApis/restorationBackup";

        private IAuthenticationToken _authenticationToken;

        public BackUp(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        /// <summary>
        /// バックアップ追加
        /// </summary>
        public IObservable<Unit> AddBackUpAsObservable(string password)
        {
            const string path = AddBackUp;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            // ToBase64 is applied here and in restoration alike, so the same password yields the
            // same field value in both requests.
            form.AddField("password", ToBase64(password));

            // Only success is reported; the content of the reply is not read.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckApiResultSuccessObservable().AsUnitObservable();
        }

        /// <summary>
        /// バックアップ復旧
        /// </summary>
        public IObservable<IAuthenticationToken> RestorationBackUpAsObservable(string code, string password)
        {
            const string path = RestorationBackUp;

            var form = new WWWForm();

            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("backup_code", code);
            // delete_uid carries the uid the token holds before restoration, because it is read
            // before UpdateUid runs below.
            form.AddField("delete_uid", _authenticationToken.GetUid());
            form.AddField("password", ToBase64(password));

            var osName = "Other";
            if (Application.platform == RuntimePlatform.Android)
            {
                osName = "Android";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                osName = "iOS";
            }
            form.AddField("os", osName);

            return Observable.Create<IAuthenticationToken>
                (observer =>
                {
                    // A refused restoration (wrong code or password) reaches the caller as OnError.
                    Method.PostMethodConnectionAsObservable(Method.GetApiURL(path), form).CheckApiResultSuccessObservable().Subscribe
                        (s =>
                        {
                            var uid = ApiUtility.Uid(s);
                            // The held token object receives the new uid and is later emitted
                            // itself, rather than a new token being built as in registration.
                            _authenticationToken.UpdateUid(uid);

                            // Re-authentication is started only after the uid update. The observer
                            // hears nothing until it emits, and a failure there also goes to
                            // OnError.
                            ApiManager.GetApiModule.SelectMany(module => module.AuthAsObservable(true)).Subscribe
                                (_ =>
                                {
                                    observer.OnNext(_authenticationToken);
                                    observer.OnCompleted();
                                }, observer.OnError);
                        }, observer.OnError);

                    // The returned disposable does nothing, so unsubscribing cancels neither the
                    // restore request nor the nested authentication.
                    return Disposable.Create(() => { });
                });
        }

        // Encode
        private string ToBase64(string text)
        {
            // For example, "abc" becomes the bytes 61 62 63 and then "YWJj". A null text throws in
            // GetBytes.
            var bytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(bytes);
        }
    }
}
