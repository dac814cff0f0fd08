// Stand-in for Unity's download operation behind DownloadDependenciesAsync: fetches the given
// entries that are not cached yet, one after the other.
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class DownloadDependenciesOperation : AsyncOperationBase
    {
        private readonly object key;
        private readonly List<CatalogEntry> entries;
        private readonly bool keysKnown;
        private readonly string remoteLoadPath;
        private readonly List<CatalogEntry> pending = new List<CatalogEntry>();
        private readonly List<string> errors = new List<string>();
        private FileDownload current;
        private long totalBytes;
        private long finishedBytes;

        public DownloadDependenciesOperation(object key, List<CatalogEntry> entries, bool keysKnown, string remoteLoadPath)
        {
            this.key = key;
            this.entries = entries;
            this.keysKnown = keysKnown;
            this.remoteLoadPath = remoteLoadPath;
        }

        public override string DebugName => "Dependencies(" + key + ")";

        /// <summary>
        /// By bytes: the finished files plus the running file's share.
        /// </summary>
        protected override float Progress
        {
            get
            {
                if (totalBytes <= 0)
                {
                    return 0f;
                }
                float running = current == null ? 0f : current.Progress * current.Entry.Size;
                return (finishedBytes + running) / totalBytes;
            }
        }

        internal override void Execute()
        {
            if (!keysKnown)
            {
                Fail("InvalidKeyException: no location found for key " + key);
                return;
            }
            foreach (CatalogEntry entry in entries)
            {
                if (!ContentFileProvider.IsCached(entry))
                {
                    pending.Add(entry);
                    totalBytes += entry.Size;
                }
            }
            StartNext();
        }

        protected override void Update()
        {
            while (current != null && current.Poll())
            {
                if (!current.Succeeded)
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
                CatalogEntry next = pending[0];
                pending.RemoveAt(0);
                current = ContentFileProvider.Download(next, remoteLoadPath);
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
