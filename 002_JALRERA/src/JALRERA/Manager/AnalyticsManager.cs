/*
 * Routes each game event to several analytics and tracking services at once: Firebase Analytics,
 * the IgaWorks wrapper, Fabric Answers, AppsFlyerManager, AppLovin and Crashlytics. The
 * MonoBehaviour part ties the IgaWorks plugin to the Unity lifecycle: setup on enable, a session
 * on start, and session end or start as the app is paused and resumed. The static methods can be
 * called from anywhere; most log to the Unity console first, then send the same event under each
 * service's own name. Purchase differs: it reads a Unity IAP Product, decodes its receipt and
 * reports revenue to AppLovin, IgaWorks and AppsFlyer.
 */
using System;
using System.Collections.Generic;
using Fabric.Answers;
using Fabric.Crashlytics;
using Firebase.Analytics;
using JALRERA.Manager.Analytics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Exception = System.Exception;

namespace JALRERA.Manager
{
	public class AnalyticsManager : SingletonMonoBehaviour<AnalyticsManager>
	{

		/// <summary>
		/// Unity calls OnEnable before Start, so the IgaWorks plugin is initialized before Start
		/// opens its session.
		/// </summary>
		private void OnEnable()
		{
			IgaWorks.Initialize();
		}

		private void Start()
		{
			IgaWorks.Start();
		}

		private void OnDisable()
		{
			IgaWorks.OnDisable();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// pauseStatus true (going to background) ends the IgaWorks session; false (coming
			// back) starts a new one.
			SessionStart(!pauseStatus);
			Debug.Log(pauseStatus ? "go to Background" : "go to Foreground");
		}

		public static void FirstStart()
		{
			Debug.LogFormat("FirstStart: ");
			FirebaseAnalytics.LogEvent("FirstStart");
			IgaWorks.Retention("FirstStart");

			Answers.LogCustom("FirstStart");
			AppsFlyerManager.LogCustom("FirstStart");
		}

		public static void Login()
		{
			Debug.LogFormat("Login");
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
			// Event names are not uniform across services: IgaWorks gets "LogIn" while Firebase
			// gets its standard login event and Answers and AppsFlyer their own login calls.
			IgaWorks.Retention("LogIn");

			Answers.LogLogin();
			AppsFlyerManager.Login();
		}
		public static void SessionStart(bool isStart)
		{
			IgaWorks.SessionStart(isStart);
		}

		public static void ContentScreen(string screenName, string screenClass)
		{
			Debug.LogFormat("ContentView: [screenName: {0}], [screenClass: {1}]", screenName, screenClass);
			// Only Firebase and IgaWorks receive screen views; Firebase records it as the current
			// screen rather than as a logged event, and IgaWorks gets a "ContentView" retention
			// event with the screen name as its parameter.
			FirebaseAnalytics.SetCurrentScreen(screenName, screenClass);
			IgaWorks.Retention("ContentView", screenName);
		}

		public static void SelectContent(string contentType, string contentId)
		{
			Debug.LogFormat("SelectContent: [contentType: {0}], [contentId: {1}]", contentType, contentId);
			FirebaseAnalytics.LogEvent(
				FirebaseAnalytics.EventSelectContent,
				new Parameter(FirebaseAnalytics.ParameterContentType, contentType),
				new Parameter(FirebaseAnalytics.ParameterItemId, contentId)
			);
			IgaWorks.Retention("SelectContent", contentId);
		}

		public static void TutorialBegin()
		{
			Debug.LogFormat("TutorialBegin: ");
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
			IgaWorks.Retention("TutorialBegin");

			Answers.LogCustom("TutorialBegin");

			AppsFlyerManager.LogCustom("TutorialBegin");
		}

		public static void TutorialComplete()
		{
			Debug.LogFormat("TutorialCompletion: ");
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
			// IgaWorks, Answers and AppsFlyer receive "TutorialCompletion" while Firebase gets its
			// standard tutorial-complete event.
			IgaWorks.Retention("TutorialCompletion");

			Answers.LogCustom("TutorialCompletion");
			AppsFlyerManager.LogCustom("TutorialCompletion");
		}
		
		public static void TutorialScene(string tutorialName)
		{
			Debug.LogFormat("TutorialScene: [tutorialName{0}]", tutorialName);
			// Uses Firebase's single-parameter overload: event "TutorialScene" with one string
			// parameter named "tutorialName".
			FirebaseAnalytics.LogEvent("TutorialScene", "tutorialName", tutorialName);
			IgaWorks.Retention("TutorialScene", tutorialName);
		}
				
		public static void SubTutorialScene(string tutorialName)
		{
			Debug.LogFormat("SubTutorialScene: [tutorialName{0}]", tutorialName);
			FirebaseAnalytics.LogEvent("SubTutorialScene", "tutorialName", tutorialName);
			IgaWorks.Retention("SubTutorialScene", tutorialName);
		}

		public static void TutorialCompletePresent()
		{
			Debug.LogFormat("TutorialCompletePresent: ");
			FirebaseAnalytics.LogEvent("TutorialCompletePresent");
			IgaWorks.Retention("TutorialCompletePresent");

			Answers.LogCustom("TutorialCompletePresent");
			AppsFlyerManager.LogCustom("TutorialCompletePresent");
		}

		public static void CharacterLevelUp(string characterName, int characterLevel)
		{
			Debug.LogFormat("CharacterLevelUp: [characterName: {0}], [characterLevel: {1}]", characterName, characterLevel);
			FirebaseAnalytics.LogEvent(
				FirebaseAnalytics.EventLevelUp,
				new Parameter(FirebaseAnalytics.ParameterCharacter, characterName),
				new Parameter(FirebaseAnalytics.ParameterLevel, characterLevel)
			);
			// IgaWorks takes one string parameter, so name and level are joined with an
			// underscore, e.g. "Alice" and 5 give "Alice_5".
			IgaWorks.Retention("LevelUp", characterName + "_" + characterLevel);
		}

		public static void CharacterSelect(string characterName)
		{
			Debug.LogFormat("CharacterSelect: [characterName: {0}]", characterName);
			FirebaseAnalytics.LogEvent("CharacterSelect", new Parameter(FirebaseAnalytics.ParameterCharacter, characterName));
			IgaWorks.Retention("CharacterSelect", characterName);
		}

		public static void CharacterChange(string prevCharacterName, string nextCharacterName)
		{
			Debug.LogFormat("CharacterChange: [prevCharacterName: {0}], [nextCharacterName: {1}]", prevCharacterName, nextCharacterName);
			FirebaseAnalytics.LogEvent("CharacterChange", new Parameter("prevCharacterName", prevCharacterName), new Parameter("nextCharacterName", nextCharacterName));
			// Joined with an arrow, e.g. "A" then "B" gives "A→B".
			IgaWorks.Retention("CharacterChange", prevCharacterName + "→" + nextCharacterName);
		}
		
		public static void PurchasePremiumStory(string characterName, int premiumChapter)
		{
			Debug.LogFormat("PurchasePremiumStory: [characterName: {0}], [premiumChapter: {1}]", characterName, premiumChapter);
			FirebaseAnalytics.LogEvent("PurchasePremiumStory", new Parameter("characterName", characterName), new Parameter("premiumChapter", premiumChapter));
			// e.g. "Alice" and 3 give "Alice-Chapter.3".
			IgaWorks.Retention("PurchasePremiumStory", characterName + "-Chapter." + premiumChapter);
		}

		public static void Crash(string name, Exception exception)
		{
			Debug.LogFormat("Crash: [name: {0}], [exception: {1}]", name, exception);
			// Only the exception message reaches Crashlytics; name and the full exception go only
			// to the Unity console above.
			Crashlytics.Log(exception.Message);
		}

		public static void Purchase(UnityEngine.Purchasing.Product product, string category, int quantity = 1, string state = "Success")
		{
			var transactionId = product.transactionID;
			var productId = product.definition.id;
			var amount = product.metadata.localizedPrice;
			var localizeTitle = product.metadata.localizedTitle;
			var currencyCode = product.metadata.isoCurrencyCode;
			// Any state other than the exact string "Success" (the default) is only logged; the
			// early return below means no service receives a failed purchase.
			var isSuccess = state == "Success";
			if(isSuccess == false)
			{
				Debug.LogFormat(
					"Purchase: [product: [transactionId: {0}], [productId: {1}], [localizePrice: {2}], [localizeTitle: {3}], [currencyCode: {4}], [isSuccess: {5}]], [category: {6}], [quantity: {7}]",
					transactionId, productId, amount, localizeTitle, currencyCode, isSuccess, category, quantity
				);
				return;
			}

			// AppLovin
			// https://dash.applovin.com/documentation/mediation/unity/ads-revenue-opencpi#in-app-purchases
			var parameters = new Dictionary<string, string>()
			{
				{"amount", amount.ToString()},
				{"currency", currencyCode}
			};
				
			// A product with no receipt gives an empty string to decode; whenever the decode does
			// not yield a JSON object, InvalidReceiptDataException is thrown and nothing is sent.
			var receipt = product.hasReceipt ? product.receipt : string.Empty;
			var receiptPayload = UnityEngine.Purchasing.MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
			if (receiptPayload == null)
			{
				throw new UnityEngine.Purchasing.Security.InvalidReceiptDataException();
			}

			// Unity IAP's unified receipt keeps the store-specific data under "Payload".
			var payload = receiptPayload["Payload"] as string;
			// Google Play's payload is JSON holding the purchase and its signature; the App Store's
			// is the receipt itself (base64), sent as it is with no signature.
			var payloadPayload = UnityEngine.Purchasing.MiniJson.JsonDecode(payload) as Dictionary<string, object>;
			var receiptData = payloadPayload != null ? payloadPayload["json"] as string : payload;
			var receiptDataSignature = payloadPayload != null ? payloadPayload["signature"] as string : string.Empty;

			parameters.Add("receipt_data", receiptData);
			parameters.Add("receipt_data_signature", receiptDataSignature);
				
			Debug.LogFormat(
				"Purchase: [product: [transactionId: {0}], [productId: {1}], [localizePrice: {2}], [localizeTitle: {3}], [currencyCode: {4}],  [isSuccess: {5}], [INAPP_PURCHASE_DATA: {6}], [INAPP_DATA_SIGNATURE: {7}]], [category: {8}], [quantity: {9}]",
				transactionId, productId, amount, localizeTitle, currencyCode, isSuccess, receiptData, receiptDataSignature, category, quantity
			);
			
			// AppLovin receives amount, currency, receipt_data and receipt_data_signature, with
			// amount formatted by the current culture's ToString. Next, IgaWorks gets the title
			// wrapped in double quotes and the price as a double, and AppsFlyer gets the price
			// cast to int with content type "Credit", so a price of 4.99 reaches IgaWorks as 4.99
			// and AppsFlyer as 4.
			AppLovin.TrackEvent("iap", parameters);

			// IGAWorks
			IgaWorks.Purchase(transactionId, productId, "\"" + localizeTitle +  "\"", (double)amount, quantity, currencyCode, category);
			
			// AppsFlyer
			AppsFlyerManager.Purchase((int)amount, "Credit", productId, currencyCode);
		}

		public static void AdWatched()
		{
			// Only AppsFlyer is told about watched ads.
			AppsFlyerManager.AdWatched();
		}
	}
}
