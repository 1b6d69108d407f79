namespace JALRERA.Manager
{
    /// <summary>
    /// The player's sign-in: the uid every API call carries, kept in PlayerPrefs.
    /// </summary>
    public interface IAuthenticationToken
    {
        string GetUid();

        AuthenticationToken.LoginStatusEnum NowStatus();

        /// <summary>
        /// Stores the uid that a restoration (backup code or LINE) returned.
        /// </summary>
        void UpdateUid(string uid);

        /// <summary>
        /// True while no uid is kept on this device.
        /// </summary>
        bool IsNewUser { get; }

        void SaveUid();
    }
}
