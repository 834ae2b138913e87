// Stand-in for Resources and TextAsset: JSON ScriptableObject assets, .txt text assets and art placeholders, cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [NonSerialized] string m_Text;
        public TextAsset() { m_Text = ""; }
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
        /// <summary>
        /// The text is re-encoded as UTF-8 rather than the file's own bytes being returned as in
        /// Unity, so binary content does not round-trip.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string Folder
        {
            get
            {
                var p = Path.Combine(AppContext.BaseDirectory, "Resources");
                var alt = Path.Combine(AppContext.BaseDirectory, "src", "Assets", "Resources");
                return !Directory.Exists(p) && Directory.Exists(alt) ? alt : p;
            }
        }

        internal static void ClearCache() { cache = new Dictionary<string, Object>(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.Name;
            if (cache.TryGetValue(key, out var hit)) return hit;
            Object result = null;
            string basePath = Path.Combine(Folder, path);
            // Unity returns null when no asset is at the path, but here a missing asset of any
            // type outside the checked kinds comes back as a named blank from Placeholder.
            if (File.Exists(basePath + ".json") && !typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
                result = LoadAsset(basePath + ".json", Path.GetFileName(path));
            else if (File.Exists(basePath + ".txt"))
                result = new TextAsset(File.ReadAllText(basePath + ".txt")) { name = Path.GetFileName(path) };
            else if (File.Exists(basePath + ".json"))
                result = new TextAsset(File.ReadAllText(basePath + ".json")) { name = Path.GetFileName(path) };
            else if (systemTypeInstance != typeof(Object) && !typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)
                     && !typeof(TextAsset).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(GameObject)
                     && !typeof(Component).IsAssignableFrom(systemTypeInstance))
                result = Placeholder(systemTypeInstance, path);
            if (result != null && !systemTypeInstance.IsInstanceOfType(result)) result = null;
            if (result != null) cache[key] = result;
            return result;
        }

        static Object LoadAsset(string file, string name)
        {
            var jo = JObject.Parse(File.ReadAllText(file));
            var script = (string)jo["m_Script"];
            var type = typeof(Resources).Assembly.GetTypes().FirstOrDefault(t => t.Name == script && typeof(ScriptableObject).IsAssignableFrom(t));
            if (type == null) { Debug.LogError("Resources: no ScriptableObject class '" + script + "' for " + file); return null; }
            var so = ScriptableObject.CreateInstance(type);
            jo.Remove("m_Script");
            JsonConvert.PopulateObject(jo.ToString(), so, JsonUtility.Settings(true));
            so.name = name;
            return so;
        }

        /// <summary>A blank object of that type with that name (art, sound and other references in data).</summary>
        internal static Object Placeholder(Type t, string name)
        {
            if (t == typeof(Object)) t = typeof(Texture2D);
            if (t == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.MakeAsset();
                return go;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                var go = new GameObject(name);
                go.MakeAsset();
                return go.AddComponent(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t)) { var so = ScriptableObject.CreateInstance(t); so.name = name; return so; }
            if (t.IsAbstract) return null;
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
    }
}
