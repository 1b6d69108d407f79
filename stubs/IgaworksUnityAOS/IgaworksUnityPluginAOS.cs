// Stand-in for the IGAWorks Android Unity plugin (IgaworksUnityAOS): sessions, purchases and
// Adbrix events are printed to the log.
using UnityEngine;

namespace IgaworksUnityAOS
{
    /// <summary>
    /// Each method here only writes a line to the Unity log, so nothing reaches an analytics
    /// service; the plugin itself passes these calls on to the IGAWorks Android SDK.
    /// </summary>
    public static class IgaworksUnityPluginAOS
    {
        /// <summary>A custom cohort slot; the game casts it from an int.</summary>
        public enum CohortVariable
        {
        }

        public static void InitPlugin()
        {
            Debug.Log("[IGAWorks] initialized");
        }

        public static class Common
        {
            public static void startApplication()
            {
                Debug.Log("[IGAWorks] application started");
            }

            public static void startSession()
            {
                Debug.Log("[IGAWorks] session started");
            }

            public static void endSession()
            {
                Debug.Log("[IGAWorks] session ended");
            }
        }

        public static class Adbrix
        {
            public static void purchase(string orderId, string productId, string productName, double price, int quantity, string currencyString, string category)
            {
                Debug.Log($"[IGAWorks] purchase {orderId} {productId} {productName} {price} x{quantity} {currencyString} {category}");
            }

            public static void firstTimeExperience(string name)
            {
                Debug.Log("[IGAWorks] first time experience " + name);
            }

            public static void firstTimeExperience(string name, string param)
            {
                Debug.Log("[IGAWorks] first time experience " + name + " " + param);
            }

            public static void retention(string name)
            {
                Debug.Log("[IGAWorks] retention " + name);
            }

            public static void retention(string name, string param)
            {
                Debug.Log("[IGAWorks] retention " + name + " " + param);
            }

            public static void setCustomCohort(CohortVariable cohortVariable, string cohort)
            {
                Debug.Log("[IGAWorks] cohort " + (int)cohortVariable + " " + cohort);
            }
        }
    }
}
