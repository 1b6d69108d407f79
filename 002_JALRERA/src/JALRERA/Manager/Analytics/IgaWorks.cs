/*
 * Static wrapper that forwards app lifecycle, session, purchase, retention and cohort calls to the
 * IGAWorks Android Unity plugin. Initialize must run before the session methods; AnalyticsManager
 * calls it from OnEnable and only then, from Start, opens a session.
 */
namespace JALRERA.Manager.Analytics
{
	public static class IgaWorks
	{
		// Functions

		public static void Initialize()
		{
			// InitPlugin runs before any Common call here, and startApplication is reported only
			// after it.
			IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication();
		}
		
		public static void Start()
		{
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
		}
		
		public static void OnDisable()
		{
		}
		
		/// <summary>
		/// true opens a session and false closes it; AnalyticsManager passes the inverse of Unity's
		/// pause flag.
		/// </summary>
		public static void SessionStart(bool isStart)
		{
			if (isStart)
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
			}
			else
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
			}
		}

		public static void Purchase(string orderId, string productId, string productName, double price, int quantity, string currencyString, string category)
		{
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(orderId, productId, productName, price, quantity, currencyString, category);
		}

		public static void FirstTimeExp(string name, string param = "")
		{
			// A null or empty param picks the one-argument overload, so the default "" sends only
			// the event name.
			if (string.IsNullOrEmpty(param))
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(name);
			}
			else
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(name, param);
			}
		}

		public static void Retention(string name, string param = "")
		{
			// Same rule as FirstTimeExp: a null or empty param sends the name alone.
			if (string.IsNullOrEmpty(param))
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention(name);
			}
			else
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention(name, param);
			}
		}

		public static void Cohort(int index, string name)
		{
			// index is cast unchecked to the plugin's CohortVariable enum, so it must match one of
			// that enum's values.
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.setCustomCohort((IgaworksUnityAOS.IgaworksUnityPluginAOS.CohortVariable)index, name);
		}
	}
}
