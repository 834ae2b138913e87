// Stand-in for Firebase Analytics (Firebase.Analytics): prints each event.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// The flag is ignored here, whereas Firebase stops collecting events when it is false.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        public static void LogEvent(string name)
        {
            UnityEngine.Debug.Log("FirebaseAnalytics " + name);
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            UnityEngine.Debug.Log("FirebaseAnalytics " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            UnityEngine.Debug.Log("FirebaseAnalytics " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
