/*
 * Sends analytics events through a singleton. Each event is logged twice: once under a fixed name
 * with the value as a parameter, and once under a name built from the value itself.
 */
using Scripts.Utilities;
using UnityEngine;

public class FirebaseAnalyticsControl : Singleton<FirebaseAnalyticsControl>
{
    private bool send;

    private void Awake()
    {
        Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        FirebaseAnalyticsControl fac = FirebaseAnalyticsControl.Instance;
        // The send flag starts false, so events requested before Awake has run are dropped.
        send = true;
    }

    public void TutorialEvent(int stage)
    {
        if (send)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("Tutorial", "Stage", stage);
            // Stage 3, for example, gives the event name tutorial_stage_3.
            string name = string.Format("tutorial_stage_{0}", stage);
            Firebase.Analytics.FirebaseAnalytics.LogEvent(name);
        }
    }

    public void WeaponAdsEvent(string name)
    {
        if (send)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("WeaponAds", "Name", name);
            string eventName = string.Format("weaponAds_{0}", name);
            Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName);
        }
    }

    public void WeaponPackEvent(int id)
    {
        if (send)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("WeaponPack", "Number", id);
            string name = string.Format("weaponPack_{0}", id);
            Firebase.Analytics.FirebaseAnalytics.LogEvent(name);
        }
    }
}
