// Stand-in for the AppsFlyer Unity plugin (global AppsFlyer): set-up and events are printed to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("[AppsFlyer] app id " + appleAppId);
    }

    public static void init(string devKey)
    {
        Debug.Log("[AppsFlyer] initialized");
    }

    public static void setCustomerUserID(string id)
    {
        Debug.Log("[AppsFlyer] customer user id " + id);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("[AppsFlyer] " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}
