// Stand-in for the transfer inside Unity's AssetBundleProvider: one content file fetched through
// UnityWebRequest into the local cache, polled from the main thread.
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    internal sealed class FileDownload
    {
        private readonly UnityWebRequest request;
        private bool done;

        public FileDownload(CatalogEntry entry, string remoteLoadPath)
        {
            Entry = entry;
            request = UnityWebRequest.Get(remoteLoadPath + entry.File);
            request.SendWebRequest();
        }

        public CatalogEntry Entry { get; }

        /// <summary>
        /// The file's content once it has arrived; null after a failure.
        /// </summary>
        public byte[] Bytes { get; private set; }

        public string Error { get; private set; }

        public float Progress => done ? 1f : request.downloadProgress;

        /// <summary>
        /// Returns whether the transfer has ended; on success the file is in the cache.
        /// </summary>
        public bool Poll()
        {
            if (done || !request.isDone)
            {
                return done;
            }
            done = true;
            if (request.result == UnityWebRequest.Result.Success)
            {
                Bytes = request.downloadHandler.data;
                ContentFileProvider.Store(Entry, Bytes);
            }
            else
            {
                Error = "Unable to download " + request.url + ": " + request.error;
            }
            request.Dispose();
            return true;
        }
    }
}
