// Stand-in for Fabric Answers (Fabric.Answers): events are printed to the log.
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName)
        {
            Debug.Log("[Answers] " + eventName);
        }

        public static void LogLogin()
        {
            Debug.Log("[Answers] login");
        }
    }
}
