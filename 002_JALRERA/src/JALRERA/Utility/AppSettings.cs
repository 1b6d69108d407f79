using System;
using UnityEngine;

namespace JALRERA.Utility
{
	/// <summary>
	/// Settings of the running app: the build mode, where the server and the downloaded assets
	/// are, and the state of the save-data backup and restoration. Addresses come from the
	/// environment (JALRERA_API_URL, a local server by default); the flags that must outlive a run
	/// are kept in PlayerPrefs.
	/// </summary>
	public static class AppSettings
	{
		private const string DebugBuildVariable = "JALRERA_DEBUG_BUILD";
		private const string RestoredKey = "AppSettings.Restored";

		/// <summary>
		/// Debug features (free currency for a new save, shorter timers, the tutorial skip prompt).
		/// Starts from JALRERA_DEBUG_BUILD ("1" or "true"), off otherwise; the debug panel toggles it.
		/// </summary>
		public static bool IsDebugBuild { get; set; } = IsTrue(Environment.GetEnvironmentVariable(DebugBuildVariable));

		private static bool _canRestorationSaveData = true;

		/// <summary>
		/// Whether the title offers to restore save data from another device: until a restoration
		/// has been made on this one. Read by SetUp.
		/// </summary>
		public static bool CanRestorationSaveData
		{
			get { return _canRestorationSaveData; }
		}

		/// <summary>
		/// Reads the backup and restoration state kept on this device (called by the title scene).
		/// </summary>
		public static void SetUp()
		{
			_canRestorationSaveData = PlayerPrefs.GetInt(RestoredKey, 0) == 0;
			Debug.LogFormat("AppSettings: Api {0}, Debug {1}, CanRestoration {2}, LINE {3}",
			                Api.Url, IsDebugBuild, _canRestorationSaveData, LINE.IsLoggingIn);
		}

		/// <summary>
		/// Records a finished restoration: true when it came through the LINE login (the device is
		/// then signed in with LINE), false when it came from the backup code and password.
		/// </summary>
		public static void RestorationSetting(bool isLINELogin)
		{
			PlayerPrefs.SetInt(RestoredKey, 1);
			PlayerPrefs.Save();
			LINE.IsLoggingIn = isLINELogin;
		}

		private static bool IsTrue(string value)
		{
			return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The game server.
		/// </summary>
		public static class Api
		{
			private const string UrlVariable = "JALRERA_API_URL";
			private const string DefaultUrl = "http://127.0.0.1:5080";

			/// <summary>
			/// Base address of the API, without a trailing "/" (paths are joined with one).
			/// </summary>
			public static string Url
			{
				get
				{
					var url = Environment.GetEnvironmentVariable(UrlVariable);
					return (string.IsNullOrEmpty(url) ? DefaultUrl : url).TrimEnd('/');
				}
			}
		}

		/// <summary>
		/// The asset bundles, served beside the API.
		/// </summary>
		public static class AssetBundle
		{
			private const string CacheRemovedVersionKey = "AppSettings.AssetBundle.CacheRemovedVersion";

			public static string Path
			{
				get { return Api.Url + "/AssetBundles"; }
			}

			/// <summary>
			/// Whether the bundle cache has already been cleared for this app version.
			/// </summary>
			public static bool IsCurrentCacheRemoved()
			{
				return PlayerPrefs.GetString(CacheRemovedVersionKey, string.Empty) == AppData.APP_BUNDLE_VERSION;
			}

			/// <summary>
			/// Notes that the bundle cache has been cleared for this app version.
			/// </summary>
			public static void CurrentCacheRemove()
			{
				PlayerPrefs.SetString(CacheRemovedVersionKey, AppData.APP_BUNDLE_VERSION);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// The story engine's scenario and resource bundles, served beside the API.
		/// </summary>
		public static class Utage
		{
			public static string Path
			{
				get { return Api.Url + "/Utage"; }
			}
		}

		/// <summary>
		/// The LINE login used to back up and restore save data.
		/// </summary>
		public static class LINE
		{
			private const string LoggingInKey = "AppSettings.LINE.IsLoggingIn";

			public enum Method
			{
				Backup,
				Restoration,
			}

			/// <summary>
			/// True once this device has backed up or restored through LINE.
			/// </summary>
			public static bool IsLoggingIn
			{
				get { return PlayerPrefs.GetInt(LoggingInKey, 0) == 1; }
				set
				{
					PlayerPrefs.SetInt(LoggingInKey, value ? 1 : 0);
					PlayerPrefs.Save();
				}
			}
		}
	}
}
