// Stand-in for UnityEngine.Time: simulated time advanced only by Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        static double now;

        public static float time { get { return (float)now; } }

        internal static void Advance(float step) { now += step; }
        internal static void Clear() { now = 0; }
    }
}
