// Stand-in for Application and Screen: data folder, language, reachability, URL opening and quit print a line.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hugarian = Hungarian
    }

    /// <summary>Host-set values survive Engine.Reset (they describe the device, not the game).</summary>
    public static class Application
    {
        /// <summary>GAME_DATA_DIR if set, else &lt;temp&gt;/knife-game-data; read on every access.</summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                var p = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "knife-game-data") : env;
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>GAME_LANGUAGE (a SystemLanguage name) if set, else English.</summary>
        public static SystemLanguage systemLanguage { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), out SystemLanguage lang) ? lang : SystemLanguage.English;

        public static void OpenURL(string url) { Engine.Log("OpenURL " + url); }
        public static void Quit() { Engine.Log("Application.Quit"); }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 400f;
    }
}
