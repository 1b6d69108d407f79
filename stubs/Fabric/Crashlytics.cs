// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): log lines are printed instead of kept for a crash report.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message)
        {
            Debug.Log("[Crashlytics] " + message);
        }
    }
}
