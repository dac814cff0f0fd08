// Stand-in for the transfer inside Unity's AssetBundleProvider: one content file fetched through
// UnityWebRequest into the local cache, polled from the main thread.
using System;
using System.IO;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    internal sealed class FileDownload
    {
        private readonly CatalogEntry entry;
        private readonly string url;
        private UnityWebRequest request;

        public FileDownload(CatalogEntry entry, string url)
        {
            this.entry = entry;
            this.url = url;
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public CatalogEntry Entry => entry;

        public bool Done { get; private set; }

        public bool Succeeded { get; private set; }

        public byte[] Bytes { get; private set; }

        public string Error { get; private set; }

        public float Progress => Done ? 1f : request.downloadProgress;

        /// <summary>
        /// Returns whether the transfer has ended; on success the file is in the cache.
        /// </summary>
        public bool Poll()
        {
            if (Done)
            {
                return true;
            }
            if (!request.isDone)
            {
                return false;
            }
            Done = true;
            if (request.result != UnityWebRequest.Result.Success)
            {
                Error = "Unable to download " + url + ": " + request.error;
            }
            else if (request.downloadHandler.data.Length != entry.Size)
            {
                Error = "Unable to download " + url + ": got " + request.downloadHandler.data.Length + " bytes, the catalog says " + entry.Size;
            }
            else
            {
                try
                {
                    ContentFileProvider.Store(entry, request.downloadHandler.data);
                    Bytes = request.downloadHandler.data;
                    Succeeded = true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Error = "Unable to cache " + entry.File + ": " + e.Message;
                }
            }
            request.Dispose();
            return true;
        }
    }
}
