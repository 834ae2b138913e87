using System.Linq;

public static partial class SceneBuilder
{
    /// <summary>Inspector values of the cloud, analytics and update-version parts.</summary>
    static void BuildCloud()
    {
        Set(AllComponents().OfType<AnalyticsManager>().First(), "sendAnalitycs", true);
        Set(AllComponents().OfType<FirebaseRealtimeDatabaseControl>().First(), "currentUpdate", 1);
    }
}
