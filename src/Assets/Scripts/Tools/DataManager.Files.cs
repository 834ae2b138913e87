/*
 * Serializes objects to text with the instance's serializer and stores that text GZip-compressed
 * in a file inside a folder, then reads it back the same way. Save and Load are thin wrappers
 * around SaveToFile and LoadFromFile. A missing or unreadable file gives null text, which Load
 * turns into null or default(T) without calling the serializer. Failures in the file work are
 * logged as warnings instead of being thrown.
 */
using System;
using System.IO;
using Assets.Scripts.Tools.Serializers;
using UnityEngine;
using Ionic.Zlib;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Serialization type.
    /// </summary>
    public enum SerializerType
    {
        Json,

        Binary
    }
    /// <summary>
    /// Simple manager for storing data in files.
    /// </summary>
    public partial class DataManager
    {       
        /// <summary>
        /// Instance for serializer/deserializer process.
        /// </summary>
        private IMyDataSerializer Serializer { get; set; }

        /// <summary>
        /// Create default data manager with json serializer.
        /// </summary>
        public DataManager() : this(SerializerType.Json)
        {
            
        }

        public void Save(string filePath, string saveName, object savedData)
        {
            // Serialization runs outside the try block below, so a serializer exception reaches
            // the caller; only the file write is guarded.
            SaveToFile(filePath, saveName, Serializer.Serialize(savedData));
        }

        public object Load(string filePath, string saveName, Type type)
        {
            var data = LoadFromFile(filePath, saveName);

            // A null here stands for both a missing file and a failed read, so callers cannot tell
            // the two apart.
            return data == null ? null : Serializer.Deserialize(data, type);
        }

        public T Load<T>(string filePath, string saveName)
        {
            var data = LoadFromFile(filePath, saveName);
            // default(T) is null for reference types but an all-default value for structs, so a
            // missing save of a struct type does not come back as null.
            return data == null ? default(T) : Serializer.Deserialize<T>(data);
        }

        /// <summary>
        /// Save data in file.
        /// </summary>
        /// <param name="path">save folder path</param>
        /// <param name="name">save name</param>
        /// <param name="data">serialized data</param>
        public void SaveToFile(string path, string name, string data)
        {
            // Plain '/' join: path "data" and name "save1" give "data/save1".
            var pathAll = path + "/" + name;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // FileMode.Create truncates an existing file, so each save fully replaces the
                // previous contents rather than appending.
                using (FileStream fs = new FileStream(pathAll, FileMode.Create))
                {
                    // The writer, the GZip stream and the file stream are disposed from the inside
                    // out, so the compressed data is flushed through the GZip stream before the
                    // file closes.
                    using (Stream zipStream = new GZipStream(fs, CompressionMode.Compress, CompressionLevel.BestCompression))
                    using (StreamWriter writer = new StreamWriter(zipStream))
                    {
                        writer.Write(data);
                    }
                }
            }
            catch (Exception exc)
            {
                // The caller gets no return value or exception to show the failure; only the
                // success log below is skipped.
                Debug.LogWarning("Couldn't save data: " + exc.Message);
                return;
            }
            Debug.Log("Data saved to " + pathAll);
        }

        /// <summary>
        /// Load serialized data with path.
        /// </summary>
        /// <param name="path">data folder path</param>
        /// <param name="name">data name</param>
        /// <returns>null or serialized data</returns>
        public string LoadFromFile(string path, string name)
        {
            var pathAll = path + "/" + name;

            // A missing file returns null quietly, without the warning that a failed read logs.
            if (!File.Exists(pathAll))
            {
                return null;
            }

            string data;
            try
            {
                // The whole file is decompressed into one string; content that is not valid GZip
                // throws, lands in the catch and gives null.
                using (Stream zipStream = new GZipStream(File.OpenRead(pathAll), CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(zipStream))
                {
                    data = reader.ReadToEnd();
                }
            }
            catch (Exception exc)
            {
                Debug.LogWarning("Couldn't load data: " + exc.Message);
                return null;
            }

            return data;
        }
    }
}
