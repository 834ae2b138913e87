/*
 * Turns objects into Base64 text and back with BinaryFormatter, and writes or reads a PlayerData
 * save as raw binary bytes in a file. The string pair works purely in memory. The file pair adds a
 * ".save" extension when the path has none, so save and load resolve the same name. Saving first
 * creates the folder and an empty file through CreatePath, then serializes into a memory buffer
 * before writing. Loading reports success as a bool, and it logs rather than throws on a missing
 * file or a payload that fails to deserialize.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class BinarySerializer: ISerializer, Serializers.IMyDataSerializer
    {
        public string Serialize(object data)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, data);
                // Base64 lets the binary payload travel as a string; for example, a two-byte
                // stream becomes four characters.
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public object Deserialize(string data, Type type)
        {
            // The text must be Base64 such as Serialize produces; otherwise
            // Convert.FromBase64String throws, and nothing here catches it.
            using (var stream = new MemoryStream(Convert.FromBase64String(data)))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        public T Deserialize<T>(string data)
        {
            // The cast throws InvalidCastException if the stored object is not a T.
            return (T)Deserialize(data, typeof(T));
        }

        public void Serialize(string fullFilePath, string key, PlayerData data)
        {
            // Save and load add the same default extension, so a path like "slot1" maps to
            // "slot1.save" on both sides.
            if (!Path.HasExtension(fullFilePath))
            {
                fullFilePath = fullFilePath + ".save";
            }
            CreatePath(fullFilePath);

            // Written to the file only once the whole save is serialized, so a failure keeps the old file.
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                formatter.Serialize(stream, data);
                File.WriteAllBytes(fullFilePath, stream.ToArray());
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so this void method gives the caller no sign
                // of whether the save worked.
                Debug.LogError($"Failed to serialize Binary. Reason: {e}");
            }
            finally
            {
                stream.Close();
            }
        }

        public void Serialize<T>(string fullFilePath, string key, T data)
        {
            
        }

        public bool TryDeserialize(string fullFilePath, string key, out PlayerData result)
        {
            result = null;

            if (!Path.HasExtension(fullFilePath))
            {
                fullFilePath = fullFilePath + ".save";
            }

            // A missing file means there is no save yet, and that is reported as false rather than
            // as an error.
            if (!File.Exists(fullFilePath))
            {
                Debug.Log("Binary Nothing to load");
                return false;
            }

            // The read sits outside the try, so an I/O error here reaches the caller instead of
            // producing false.
            byte[] fileBytes = File.ReadAllBytes(fullFilePath);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                using (MemoryStream stream = new MemoryStream(fileBytes))
                {
                    // The cast throws if the file holds some other type, and the catch below turns
                    // that into false as well.
                    result = (PlayerData)formatter.Deserialize(stream);
                }               
                
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize Binary. Reason: " + e.Message);
                return false;
            }
            return true;
        }

        public bool TryDeserialize<T>(string fullFilePath, string key, out T result)
        {
            result = default;
            return true;
        }

        private void CreatePath(string fullFilePath)
        {
            // An existing save is left untouched, so its contents survive until the new bytes
            // replace them.
            if (File.Exists(fullFilePath))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(fullFilePath));
            // File.Create returns an open stream, and disposing it at once releases the handle so
            // File.WriteAllBytes can open the file later.
            File.Create(fullFilePath).Dispose();
        }
    }
}
