/*
 * Converts objects to and from JSON with Unity's JsonUtility, and stores saves in PlayerPrefs
 * under a string key instead of in a file. PlayerData is carried by a JsonPlayerData wrapper in
 * both directions: the wrapper is built from the data on save and turned back with GetPlayerData
 * on load. Saves are stored as pretty-printed JSON, while the plain Serialize returns compact
 * text. A load returns false, with a log entry, when the key is absent or empty or when its text
 * fails to parse.
 */
using System;
using Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class JsonSerializer : ISerializer, Serializers.IMyDataSerializer
    {
        public string Serialize(object data)
        {
            return JsonUtility.ToJson(data, false);
        }

        public object Deserialize(string data, Type type)
        {
            return JsonUtility.FromJson(data, type);
        }

        public T Deserialize<T>(string data)
        {
            return JsonUtility.FromJson<T>(data);
        }

        public void Serialize(string fullFilePath, string key, PlayerData data)
        {
            // JsonUtility writes this wrapper, not the PlayerData object itself.
            JsonPlayerData jsonPlayerData = new JsonPlayerData(data);

            try
            {
                var json = UnityEngine.JsonUtility.ToJson(jsonPlayerData, true);
                // PlayerPrefs.SetString overwrites whatever was stored under the same key.
                PlayerPrefs.SetString(key, json);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save data Json: " + e);
            }
        }

        public void Serialize<T>(string fullFilePath, string key, T data)
        {
            try
            {
                var json = UnityEngine.JsonUtility.ToJson(data, true);
                PlayerPrefs.SetString(key, json);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save data Json: " + e);
            }
        }

        public bool TryDeserialize(string fullFilePath, string key, out PlayerData result)
        {
            // GetString returns an empty string for a key that was never set, and the check below
            // treats that as no save.
            string jsonData = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(jsonData))
            {
                Debug.Log("Nothing to load Json");
                result = null;
                return false;
            }

            JsonPlayerData saveData = new JsonPlayerData();

            try
            {
                saveData = JsonUtility.FromJson<JsonPlayerData>(jsonData);
            }
            catch (Exception e)
            {
                // On a parse error, result is reset to null so the out value is never a
                // half-filled wrapper.
                Debug.LogError($"Failed to deserialize Json. Reason: {e}");
                result = null;
                return false;
            }

            // GetPlayerData builds the returned PlayerData from the parsed wrapper.
            result = saveData.GetPlayerData(saveData);
            return true;
        }

        public bool TryDeserialize<T>(string fullFilePath, string key, out T result)
        {
            string jsonData = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(jsonData))
            {
                Debug.Log("Nothing to load Json");
                result = default;
                return false;
            }
            try
            {
                // Any parse exception becomes a false return with result set to default.
                result = JsonUtility.FromJson<T>(jsonData);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to deserialize Json. Reason: {e}");
                result = default;
                return false;
            }

            return true;
        }
    }
}
