// Stand-in for JsonUtility: Newtonsoft.Json limited to Unity's field rules (public or [SerializeField], no properties).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // A UnityEngine.Object held in a field is written out through its own fields by the
            // resolver here, whereas Unity writes only an instanceID for such a reference.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings(false));
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type Newtonsoft can read is accepted in this stub, top-level arrays and
            // MonoBehaviour types included; Unity's FromJson throws for JSON that is not an object
            // and for MonoBehaviour or ScriptableObject types.
            return JsonConvert.DeserializeObject(json, type, Settings(false));
        }

        /// <summary>assetRefs: UnityEngine.Object fields are names, loaded as blank placeholders (Resources assets).</summary>
        internal static JsonSerializerSettings Settings(bool assetRefs)
        {
            var s = new JsonSerializerSettings
            {
                ContractResolver = new UnityFieldResolver(),
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            };
            if (assetRefs) s.Converters.Add(new PlaceholderConverter());
            return s;
        }

        /// <summary>Unity's serializable field types.</summary>
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsSealed) return false;
            return t.IsSerializable && !t.IsGenericTypeDefinition;
        }

        static bool IsElement(Type e)
        {
            if (e.IsArray || e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return IsSerializableType(e);
        }

        class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                var types = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) types.Insert(0, t);
                foreach (var t in types)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        list.Add(f);
                    }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // Unity's own structs and serializable classes are plain objects of fields (never ISerializable/collections by accident).
                if (!objectType.IsPrimitive && objectType != typeof(string) && !objectType.IsArray && !objectType.IsEnum
                    && !(objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>))
                    && (objectType.Namespace == null || !objectType.Namespace.StartsWith("System"))
                    && !objectType.Assembly.FullName.StartsWith("Newtonsoft"))
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        /// <summary>Writes Unity objects as their name; reads a name as a blank placeholder object of the field's type.</summary>
        class PlaceholderConverter : JsonConverter
        {
            public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.StartObject) { serializer.Deserialize<Newtonsoft.Json.Linq.JObject>(reader); return null; }
                var name = Convert.ToString(reader.Value);
                if (string.IsNullOrEmpty(name)) return null;
                return Resources.Placeholder(t, name);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                if (o == null) writer.WriteNull(); else writer.WriteValue(o.name);
            }
        }
    }
}
