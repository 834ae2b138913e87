// Stand-in for Firebase Storage (Firebase.Storage): bytes put at a URL are kept in files under persistentDataPath/firebase/storage/.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        public static FirebaseStorage DefaultInstance { get; private set; } = new FirebaseStorage();

        /// <summary>The folder the stored objects are kept in, one file per URL.</summary>
        public static string StorageFolder
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "firebase", "storage"); }
        }

        public static FirebaseStorage GetInstance(string url)
        {
            return DefaultInstance;
        }

        public StorageReference GetReferenceFromUrl(string url)
        {
            return new StorageReference(url);
        }

        /// <summary>The file that holds the bytes of a URL (the URL escaped into one safe file name).</summary>
        internal static string FileForUrl(string url)
        {
            return Path.Combine(StorageFolder, Uri.EscapeDataString(url));
        }
    }

    public class StorageMetadata
    {
    }

    public class StorageReference
    {
        private readonly string url;

        public StorageReference(string url)
        {
            this.url = url;
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes)
        {
            string file = FirebaseStorage.FileForUrl(url);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
            return Task.FromResult(new StorageMetadata());
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            string file = FirebaseStorage.FileForUrl(url);
            if (!File.Exists(file))
            {
                return Task.FromException<byte[]>(new Exception("Object does not exist at location: " + url));
            }
            byte[] bytes = File.ReadAllBytes(file);
            if (bytes.Length > maxDownloadSizeBytes)
            {
                return Task.FromException<byte[]>(new Exception("The maximum allowed size was exceeded for " + url));
            }
            return Task.FromResult(bytes);
        }
    }
}
