/*
 * Picks one serializer at construction and forwards every save and load call to it, so a single
 * SerializerType value switches callers between binary files and JSON in PlayerPrefs. Binary
 * selects the binary serializer, and any other value, including unknown ones, falls back to JSON.
 */
using Scripts.Tools;

namespace Assets.Scripts.Tools
{
    public partial class DataManager
    {
        /// <summary>
        /// Set once in the constructor; both classes it can hold implement ISerializer and
        /// IMyDataSerializer.
        /// </summary>
        private readonly ISerializer serializer;

        public DataManager(SerializerType serializerType)
        {
            switch (serializerType)
            {
                case SerializerType.Binary:
                    serializer = new BinarySerializer();
                    break;
                case SerializerType.Json:
                    serializer = new JsonSerializer();
                    break;
                default:
                    serializer = new JsonSerializer();
                    break;
            }
            // The cast succeeds for both concrete choices above, since each one implements
            // Serializers.IMyDataSerializer.
            Serializer = (Serializers.IMyDataSerializer)serializer;
        }

        public void Save(string fullFilePath, string key, PlayerData data)
        {
            serializer.Serialize(fullFilePath, key, data);
        }

        public void Save<T>(string fullFilePath, string key, T data)
        {
            serializer.Serialize(fullFilePath, key, data);
        }

        public bool TryLoad(string fullFilePath, string key, out PlayerData result)
        {
            // The meaning of the arguments depends on the chosen serializer: the binary one reads
            // from fullFilePath, and the JSON one reads the PlayerPrefs entry under key.
            return serializer.TryDeserialize(fullFilePath, key, out result);
        }

        public bool TryLoad<T>(string fullFilePath, string key, out T result)
        {
            return serializer.TryDeserialize(fullFilePath, key, out result);
        }
    }

}
