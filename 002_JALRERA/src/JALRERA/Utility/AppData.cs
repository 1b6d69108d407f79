namespace JALRERA.Utility
{
	/// <summary>
	/// Fixed facts about the app: its version and name, the language it asks the server for, and
	/// the addresses it links to.
	/// </summary>
	public static class AppData
	{
		/// <summary>
		/// Sent to the server as app_ver and kept in the save data.
		/// </summary>
		public const string APP_BUNDLE_VERSION = "1.0.0";

		/// <summary>
		/// Sent to the server as lang.
		/// </summary>
		public const string APP_SETTING_LANG = "ja";

		public const string APP_NAME_FULL = "JALRERA";

		public const string MAIL_SUPPORT = "support@example.com";

		/// <summary>
		/// Passed to SystemManager.OpenTwitter, which opens URL_TWITTER for it.
		/// </summary>
		public const string SCHEME_TWITTER = "twitter://user?screen_name=example";
		public const string URL_TWITTER = "https://example.com/twitter";

		public const string URL_APP_DOWNLOAD = "https://example.com/download";
		public const string SHARE_MESSAGE = APP_NAME_FULL + " #" + APP_NAME_FULL + "\n" + URL_APP_DOWNLOAD;

		public const string URL_APP_DEVELOPER = "https://example.com/";
		public const string URL_APP_HOWTOUSE = "https://example.com/howtouse";
		public const string URL_APP_INFO = "https://example.com/info";
		public const string URL_APP_LINEHELP = "https://example.com/help/line";
		public const string URL_APP_PASSCODEHELP = "https://example.com/help/passcode";
		public const string URL_IMG_ICON = "https://example.com/images/icon.png";
	}
}
