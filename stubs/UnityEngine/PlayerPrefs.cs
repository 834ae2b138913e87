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
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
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

        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return S.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return S.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f) { return S.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { return S.strings.ContainsKey(key) || S.ints.ContainsKey(key) || S.floats.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(key); }
        public static void DeleteAll() { store = new Store(); }

        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented)); }

        static void Remove(string key) { S.strings.Remove(key); S.ints.Remove(key); S.floats.Remove(key); }
    }
}
