/*
 * Runs the login-bonus check: a GET carrying the uid and app bundle version. A successful reply is
 * applied to BaseData, UserPresentBoxData and UserLoginData together.
 */
using PrimeFramework.Semantic;
using JALRERA.Manager;
using System;
using UniRx;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;
using JALRERA.Utility;
namespace _SQ.Scripts.Api
{
    public class Check
    {
        // <summary>
        // ログインボーナスチェックAPIパス
        // </summary>
        private const string LoginBonusCheck = "apis/loginBonusCheck";

        private IAuthenticationToken _authenticationToken;

        public Check(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        // <summary>
        // ログインボーナスチェック
        // </summary>
        public IObservable<Unit> LoginBonusCheckAsObservable()
        {
            var param = _authenticationToken.SetUid();

            param.Add("app_ver", AppData.APP_BUNDLE_VERSION);

            // The Unit is emitted only after all three tables have finished converting the same
            // response string, so listeners can read the bonus results from the database once it
            // fires.
            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(LoginBonusCheck, param)).CheckApiResultSuccessObservable().SelectMany
                (s =>
                {
                    return Observable.WhenAll(Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                                              Database.Instance.SaveData.UserPresentBoxData.JsonConvertAsObservable(s),
                                              Database.Instance.SaveData.UserLoginData.JsonConvertAsObservable(s)).AsUnitObservable();
                });
        }
    }
}
