// Stand-in for the AppsFlyer attribution SDK: it keeps the settings it is given, prints its
// start, and gives this install an id of its own.
using System;

public class AppsFlyer
{
    private static readonly string s_AppsFlyerId = Guid.NewGuid().ToString("N");

    public static string DevKey { get; private set; }
    public static string CustomerUserId { get; private set; }

    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setCustomerUserID(string id)
    {
        CustomerUserId = id;
    }

    public static void setAppID(string appleAppId)
    {
    }

    public static void init(string key, string callbackObject)
    {
        UnityEngine.Debug.Log("AppsFlyer: started for customer " + CustomerUserId);
    }

    public static string getAppsFlyerId()
    {
        return s_AppsFlyerId;
    }
}
