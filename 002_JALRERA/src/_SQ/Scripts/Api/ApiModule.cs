/*
 * Authenticates and keeps the result. AuthAsObservable restores or creates an authentication
 * token, saves its uid, stores the token, builds the Api client from it and emits that client to
 * the subscriber. The login check reads the stored token, while the new-user checks read a fresh
 * AuthenticationToken. IsLogined therefore stays false until authentication has delivered a token.
 */
using System;
using PrimeFramework.Event;
using PrimeFramework.Utilities.Attribute;
using UniRx;
using UnityEngine;

namespace _SQ.Scripts.Api
{
    /// <summary>
    /// API接続管理
    /// </summary>
    public class ApiModule : IndependentModule
    {
        /// <summary>
        /// 通信機能
        /// </summary>
        JALRERA.Manager.Api _api;

        /// <summary>
        /// 認証トークン
        /// </summary>
        [SerializeField, ReadOnlyField] JALRERA.Manager.IAuthenticationToken _authenticationToken;
        bool HasToken { get { return _authenticationToken != null; } }
        JALRERA.Manager.IAuthenticationToken Token{ get { return _authenticationToken; } }

        /// <summary>
        /// 新規ユーザならtrue
        /// false = 引き継ぎをしたユーザ
        /// </summary>
        public bool IsNewUser
        {
            // Builds a new AuthenticationToken on every read instead of using the stored one, so
            // the result does not depend on AuthAsObservable having run.
            get{return new JALRERA.Manager.AuthenticationToken().IsNewUser; }
        }
        
        public bool IsRestorationUser
        {
            get{return !new JALRERA.Manager.AuthenticationToken().IsNewUser; }
        }
        
        /// <summary>
        /// ログイン済みか
        /// </summary>
        public bool IsLogined
        {
            get
            {
                // False both before any token is stored and when the stored token's status is
                // anything other than Logined.
                return this.HasToken &&
                       Token.NowStatus() == JALRERA.Manager.AuthenticationToken.LoginStatusEnum.Logined;
            }
        }

        /// <summary>
        /// 認証待ち
        /// </summary>
        bool Unauthenticated { get{ return this._api == null; } }

        /// <summary>
        /// 認証実行
        /// 未認可なら認可処理もノンブロッキング実行する
        /// </summary>
        public IObservable<JALRERA.Manager.Api> AuthAsObservable(bool _reset = false)
        {
            // Stores the token and client before emitting, so IsLogined and the client are already
            // set inside the subscriber's OnNext. A sign-in error is forwarded to the subscriber's
            // OnError.
            return Observable.Create<JALRERA.Manager.Api>( observer =>
            {
                CreateAuthenticationTokenAsObservable().Subscribe(token =>
                {
                    _authenticationToken = token;

                    _api = new JALRERA.Manager.Api(token);
                    observer.OnNext(_api);
                    // Completing after the first value ends the caller's stream, since the token
                    // stream itself never completes.
                    observer.OnCompleted();
                }, observer.OnError);

                return Disposable.Create(() => { });
            });
        }

        /// <summary>
        /// 認証情報作成
        /// </summary>
        IObservable<JALRERA.Manager.IAuthenticationToken> CreateAuthenticationTokenAsObservable()
        {
            return Observable.Create<JALRERA.Manager.IAuthenticationToken>(observer =>
            {
                // Saves the uid before passing the token on; this stream never completes, so
                // callers should take only the first value. A failed sign-in is passed on.
                JALRERA.Manager.AuthenticationToken.CreateAndResotreFromPrefsAsObservable().Subscribe(token =>
                {
                    token.SaveUid();
                    observer.OnNext(token);
                }, observer.OnError);
                return Disposable.Create(() => { });
            });
        }
    }
}
