// Stand-in for the AppLovin SDK (AppLovin): prints tracked events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppLovin
{
    public static void TrackEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.Log("AppLovin " + eventName + " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value)));
    }
}
