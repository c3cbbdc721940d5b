// Stand-in for the AppsFlyer Unity SDK (class AppsFlyer, global namespace) as a plain headless service:
// the set-up calls are kept, and each tracked event is written with Debug.Log; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer
{
    static string _devKey;
    static string _appId;

    public static void setAppsFlyerKey(string key) { _devKey = key; }
    public static void setAppID(string appleAppId) { _appId = appleAppId; }

    public static void init(string devKey, string gameObjectName)
    {
        _devKey = devKey;
        Debug.Log("[AppsFlyer] init " + _appId + " (callbacks: " + gameObjectName + ")");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(kv => kv.Key + ": " + kv.Value));
        Debug.Log("[AppsFlyer] trackRichEvent " + eventName + " {" + values + "}");
    }
}
