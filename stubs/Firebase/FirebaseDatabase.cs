// Stand-in for Firebase Realtime Database (Firebase.Database): reads values from the JSON tree in persistentDataPath/firebase/database.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; private set; } = new FirebaseDatabase();

        /// <summary>The JSON file the database answers from; a test or a try writes it.</summary>
        public static string DataFilePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "firebase", "database.json"); }
        }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(path);
        }
    }

    public class Query
    {
        protected readonly string path;

        protected Query(string path)
        {
            this.path = path;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            try
            {
                // The file is read and walked on every call, and the task comes back already
                // complete, whereas Firebase answers asynchronously from its servers or cache.
                JToken node = File.Exists(FirebaseDatabase.DataFilePath) ? JToken.Parse(File.ReadAllText(FirebaseDatabase.DataFilePath)) : null;
                foreach (string key in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    node = (node as JObject)?[key];
                }
                return Task.FromResult(new DataSnapshot(ToValue(node)));
            }
            catch (Exception e)
            {
                return Task.FromException<DataSnapshot>(e);
            }
        }

        private static object ToValue(JToken node)
        {
            switch (node)
            {
                case null:
                    return null;
                case JObject obj:
                    return obj.Properties().ToDictionary(p => p.Name, p => ToValue(p.Value));
                case JArray array:
                    return array.Select(ToValue).ToList();
                case JValue value when value.Type == JTokenType.Integer:
                    return Convert.ToInt64(value.Value);
                default:
                    return ((JValue)node).Value;
            }
        }
    }

    public class DatabaseReference : Query
    {
        public DatabaseReference(string path) : base(path)
        {
        }
    }

    public class DataSnapshot
    {
        public DataSnapshot(object value)
        {
            Value = value;
        }

        /// <summary>string, long, double, bool, Dictionary&lt;string, object&gt; or List&lt;object&gt;; null when absent.</summary>
        public object Value { get; private set; }
    }
}
