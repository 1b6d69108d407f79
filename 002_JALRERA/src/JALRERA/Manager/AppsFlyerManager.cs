/*
 * Wraps the AppsFlyer SDK: Start configures and initializes it once the component is in a scene,
 * and the static methods turn game events into AppsFlyer rich events whose values are all strings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace JALRERA.Manager
{
	public class AppsFlyerManager : MonoBehaviour
	{
		private bool _tokenSent = false;

		void Start()
		{
			// Debug mode and the app ID are set before init, which starts the SDK with the dev
			// key.
			AppsFlyer.setIsDebug(JALRERA.Utility.AppSettings.IsDebugBuild);
			AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
			AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		}

		void Update()
		{
		}
		
		public static void SetCustomerUserId(string customerUserId)
		{
			AppsFlyer.setCustomerUserID(customerUserId);
		}

		public static void Login()
		{
			AppsFlyer.trackRichEvent("af_login", new Dictionary<string, string>());
		}
		
		public static void LogCustom(string eventName, Dictionary<string, object> param = null)
		{
			// Each object value is flattened with ToString, e.g. 5 becomes "5"; a null param sends
			// an empty value map rather than null.
			AppsFlyer.trackRichEvent(eventName, param != null ? param.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()) : new Dictionary<string, string>());
		}
		
		public static void AdWatched()
		{
			AppsFlyerManager.LogCustom("Ad_Watched");
		}
		
		// Set Content View Event.
		public static void ContentView(string contentType, string contentId)
		{
			string eventName = "af_content_view";
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			eventValues.Add("af_content_type", contentType);
			eventValues.Add("af_content_id", contentId);
			AppsFlyer.trackRichEvent(eventName, eventValues);
		}
		
		// Set Level Up Event.
		public static void LevelUp(string characterName, int level)
		{
			string eventName = "af_level_achieved";
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			// Concatenating with "" turns the int into its decimal string, e.g. 12 becomes "12".
			eventValues.Add("af_level", "" + level);
			eventValues.Add("af_content_id", characterName);
			AppsFlyer.trackRichEvent(eventName, eventValues);
		}

		// Set Purchase event
		public static void Purchase(int revenue, string contentType, string contentId, string currency)
		{
			string eventName = "af_purchase";
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			// revenue is an int, so the value sent never has a fractional part.
			eventValues.Add("af_revenue", "" + revenue);
			eventValues.Add("af_content_type", contentType);
			eventValues.Add("af_content_id", contentId);
			eventValues.Add("af_currency", currency);
			AppsFlyer.trackRichEvent(eventName, eventValues);
		}

	}
}
