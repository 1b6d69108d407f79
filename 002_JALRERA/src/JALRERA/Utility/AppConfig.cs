using UnityEngine;

namespace JALRERA.Utility
{
	/// <summary>
	/// The player's choices and one-time notices, kept in PlayerPrefs.
	/// </summary>
	public static class AppConfig
	{
		private const string AgreeTermOfServiceKey = "AppConfig.IsAgreeTermOfService";
		private const string InfoShownInAppPurchaseKey = "AppConfig.IsInfoShownInAppPurchase";
		private const string NotificationPermittedKey = "AppConfig.IsNotificationPermitted";
		private const string WatchedRewardMovieKey = "AppConfig.IsWatchedRewardMovie";
		private const string ReviewLevelKey = "AppConfig.ReviewLevel";

		/// <summary>
		/// The terms of service have been agreed to.
		/// </summary>
		public static bool IsAgreeTermOfService
		{
			get { return GetBool(AgreeTermOfServiceKey); }
			set { SetBool(AgreeTermOfServiceKey, value); }
		}

		/// <summary>
		/// The in-app purchase notice has been shown once.
		/// </summary>
		public static bool IsInfoShownInAppPurchase
		{
			get { return GetBool(InfoShownInAppPurchaseKey); }
			set { SetBool(InfoShownInAppPurchaseKey, value); }
		}

		/// <summary>
		/// Local notifications have been asked for.
		/// </summary>
		public static bool IsNotificationPermitted
		{
			get { return GetBool(NotificationPermittedKey); }
			set { SetBool(NotificationPermittedKey, value); }
		}

		/// <summary>
		/// The gacha reward movie has been watched and its reward not yet used.
		/// </summary>
		public static bool IsWatchedRewardMovie
		{
			get { return GetBool(WatchedRewardMovieKey); }
			set { SetBool(WatchedRewardMovieKey, value); }
		}

		/// <summary>
		/// The level at which the app review was last asked for (0 before the first time).
		/// </summary>
		public static int ReviewLevel
		{
			get { return PlayerPrefs.GetInt(ReviewLevelKey, 0); }
			set
			{
				PlayerPrefs.SetInt(ReviewLevelKey, value);
				PlayerPrefs.Save();
			}
		}

		private static bool GetBool(string key)
		{
			return PlayerPrefs.GetInt(key, 0) == 1;
		}

		private static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
