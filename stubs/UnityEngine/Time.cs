// Stand-in for UnityEngine.Time: simulated time advanced only by Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        static double now;
        static float dt;
        static int frames;

        public static float time { get { return (float)now; } }
        public static float unscaledTime { get { return (float)now; } }
        public static float timeSinceLevelLoad { get { return (float)now; } }
        public static float deltaTime { get { return dt; } }
        public static float unscaledDeltaTime { get { return dt; } }
        public static float fixedDeltaTime { get { return Engine.FixedStep; } }
        public static int frameCount { get { return frames; } }

        internal static void Advance(float step) { now += step; dt = step; frames++; }
        internal static void Clear() { now = 0; dt = 0; frames = 0; }
    }
}
