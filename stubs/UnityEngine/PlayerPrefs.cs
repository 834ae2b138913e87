// Stand-in for PlayerPrefs: kept in <persistentDataPath>/PlayerPrefs.json, loaded on first use, written on Save().
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store S
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null;
                    if (store == null) store = new Store();
                }
                return store;
            }
        }

        internal static void Unload() { store = null; }

        public static void SetString(string key, string value) { S.strings[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return S.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        /// <summary>
        /// Nothing reaches the file unless Save is called; Unity also saves PlayerPrefs on its own
        /// when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented)); }
    }
}
