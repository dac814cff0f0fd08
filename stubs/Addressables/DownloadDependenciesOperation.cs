// Stand-in for Unity's download operation behind DownloadDependenciesAsync: fetches the given
// entries that are not cached yet, one after the other.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class DownloadDependenciesOperation : AsyncOperationBase
    {
        private readonly string remoteLoadPath;
        private readonly List<CatalogEntry> pending;
        private readonly List<string> errors = new List<string>();
        private readonly long totalBytes;
        private long finishedBytes;
        private FileDownload current;

        public DownloadDependenciesOperation(List<CatalogEntry> entries, string remoteLoadPath)
        {
            this.remoteLoadPath = remoteLoadPath;
            pending = entries.FindAll(e => !ContentFileProvider.IsCached(e));
            totalBytes = pending.Sum(e => e.Size);
        }

        /// <summary>
        /// By bytes: the finished files plus the running file's share.
        /// </summary>
        protected override float Progress => (finishedBytes + current.Progress * current.Entry.Size) / totalBytes;

        internal override void Execute()
        {
            StartNext();
        }

        protected override void Update()
        {
            while (current != null && current.Poll())
            {
                if (current.Bytes == null)
                {
                    errors.Add(current.Error);
                }
                finishedBytes += current.Entry.Size;
                current = null;
                StartNext();
            }
        }

        private void StartNext()
        {
            if (pending.Count > 0)
            {
                // Files are fetched one at a time here, unlike Unity's Addressables, which run
                // several downloads at once.
                current = new FileDownload(pending[0], remoteLoadPath);
                pending.RemoveAt(0);
            }
            else if (errors.Count == 0)
            {
                Succeed(null);
            }
            else
            {
                Fail(string.Join("; ", errors));
            }
        }
    }
}
