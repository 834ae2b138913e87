// Stand-in for legacy Unity Analytics: CustomEvent prints "Analytics <name> <params>".
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only Ok exists and every call returns it, while Unity's CustomEvent can also report errors.
    /// </summary>
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Engine.Log("Analytics " + customEventName);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var ps = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Engine.Log("Analytics " + customEventName + " " + ps);
            return AnalyticsResult.Ok;
        }
    }
}
