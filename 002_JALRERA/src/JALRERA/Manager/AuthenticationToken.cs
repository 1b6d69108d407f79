using PrimeFramework.Utilities;
using PrimeFramework.Utilities.Attribute;
using UnityEngine;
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
	        return _uuid.IsNullOrEmpty() ? string.Empty : _uuid;
        }
		
        public void LoadUid()
        {
            if (!HasLocalToken())
                return;
            _uuid   = PlayerPrefs.GetString(UidPlayerPrefsPath);
            _status = NowStatus();
        }

        public void SaveUid()
        {
            PlayerPrefs.SetString(UidPlayerPrefsPath, _uuid);
            PlayerPrefs.Save();
            _status = NowStatus();
        }

        public void UpdateUid(string uid)
        {
            PlayerPrefs.SetString(UidPlayerPrefsPath, uid);
            PlayerPrefs.Save();
            _status = NowStatus();
        }
        
        public bool IsNewUser => !HasLocalToken();

        private static bool HasLocalToken() => PlayerPrefs.HasKey(UidPlayerPrefsPath);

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
