/*
 * Holds the player's uid and a login status derived from it, and persists the uid in PlayerPrefs
 * under "LoginUuid". NowStatus is recomputed into _status after every uid change, and whether a
 * player is new depends only on the PlayerPrefs key, not on the uid held in memory.
 */
using PrimeFramework.Utilities;
using PrimeFramework.Utilities.Attribute;
using UnityEngine;
using System;
using UniRx;
using UtageExtensions;

namespace JALRERA.Manager
{
    public class AuthenticationToken : IAuthenticationToken
    {
        public AuthenticationToken()
        {
            _status = NowStatus();
        }

        public AuthenticationToken(string uuid)
        {
            _uuid   = uuid;
            _status = NowStatus();
        }

        public LoginStatusEnum NowStatus()
            => _uuid.IsNullOrEmpty() ? LoginStatusEnum.NoRegest : LoginStatusEnum.Logined;

        public string GetUid()
        {
	        // Never returns null: a missing uid comes back as an empty string.
	        return _uuid.IsNullOrEmpty() ? string.Empty : _uuid;
        }
		
        public void LoadUid()
        {
            // With no saved key, the uid and status keep their current values.
            if (!HasLocalToken())
                return;
            _uuid   = PlayerPrefs.GetString(UidPlayerPrefsPath);
            _status = NowStatus();
        }

        public void SaveUid()
        {
            // Writes whatever uid the token holds, and PlayerPrefs.Save flushes it to disk at once
            // instead of waiting for app exit.
            PlayerPrefs.SetString(UidPlayerPrefsPath, _uuid);
            PlayerPrefs.Save();
            _status = NowStatus();
        }

        public void UpdateUid(string uid)
        {
            _uuid = uid;
            PlayerPrefs.SetString(UidPlayerPrefsPath, uid);
            PlayerPrefs.Save();
            _status = NowStatus();
        }
        
        /// <summary>
        /// A token built with a uid still counts as new until SaveUid or UpdateUid writes the key.
        /// </summary>
        public bool IsNewUser => !HasLocalToken();

        private static bool HasLocalToken() => PlayerPrefs.HasKey(UidPlayerPrefsPath);

        /// <summary>
        /// Emits the player's token once. A uid kept in PlayerPrefs is restored and checked with
        /// the server (apis/userCheck); without one, a new user is registered (saveApis/issueUid)
        /// and the token carries the uid it returns. PlayerPrefs are read on subscribe.
        /// </summary>
        public static IObservable<AuthenticationToken> CreateAndResotreFromPrefsAsObservable()
        {
            return Observable.Defer(() =>
            {
                var authentication = new _SQ.Scripts.Api.Authentication();

                if (!HasLocalToken())
                {
                    return authentication.NewUserResistAsObservable();
                }

                var token = new AuthenticationToken();
                token.LoadUid();
                // The check's emitted value is dropped and replaced by the loaded token.
                return authentication.UserResistedAsObservable(token).Select(_ => token);
            }).Take(1);
        }

        public const string UidPlayerPrefsPath = "LoginUuid";
        
        [SerializeField, ReadOnlyField] private string            _uuid;
        [SerializeField, ReadOnlyField] private LoginStatusEnum _status;

        [System.Serializable]
        public enum LoginStatusEnum
        {
            Logined,
            NoRegest,
        }
    }
}
