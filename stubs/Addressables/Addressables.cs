// Stand-in for Unity's Addressables: a small replacement driven by StreamingAssets/aa/catalog.json,
// with a local cache under persistentDataPath/aa/ filled from the catalog's remote load path.
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly List<IResourceLocator> locators = new List<IResourceLocator>();
        private static ContentCatalog catalog;

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        public static IEnumerable<IResourceLocator> ResourceLocators => locators;

        /// <summary>
        /// Reads the catalog at once; the handle comes back done.
        /// </summary>
        public static AsyncOperationHandle<IResourceLocator> InitializeAsync()
        {
            string error = null;
            try
            {
                catalog = ContentCatalog.Load();
            }
            catch (Exception e)
            {
                catalog = null;
                error = "Unable to read the content catalog " + ContentCatalog.CatalogPath + ": " + e.Message;
            }
            locators.Clear();
            IResourceLocator locator = null;
            if (catalog != null)
            {
                locator = new CatalogLocator(catalog);
                locators.Add(locator);
            }
            return ResourceManager.Start<IResourceLocator>(new CompletedOperation("InitializationOperation", locator, error));
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            ContentCatalog current = Catalog();
            object cacheKey = (Convert.ToString(key), typeof(TObject));
            AsyncOperationBase shared = ResourceManager.Share(cacheKey);
            if (shared != null)
            {
                return new AsyncOperationHandle<TObject>(shared);
            }
            CatalogEntry entry = null;
            if (current != null)
            {
                List<CatalogEntry> matches = current.Resolve(key, out bool _);
                entry = matches.Count > 0 ? matches[0] : null;
            }
            return ResourceManager.Start<TObject>(new LoadAssetOperation(key, entry, typeof(TObject), current?.RemoteLoadPath), cacheKey);
        }

        /// <summary>
        /// Bytes of the matching entries not cached yet. key is an address, a label, or an
        /// enumerable of those.
        /// </summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            long size = 0;
            foreach (CatalogEntry entry in Entries(key, out bool _))
            {
                if (!ContentFileProvider.IsCached(entry))
                {
                    size += entry.Size;
                }
            }
            return ResourceManager.Start<long>(new CompletedOperation("DownloadSize(" + key + ")", size, null));
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
        {
            List<CatalogEntry> entries = Entries(key, out bool allKnown);
            DownloadDependenciesOperation op = new DownloadDependenciesOperation(key, entries, allKnown, Catalog()?.RemoteLoadPath);
            op.AutoRelease = autoReleaseHandle;
            return ResourceManager.Start<object>(op);
        }

        /// <summary>
        /// Deletes the matching entries from the local cache; done at once.
        /// </summary>
        public static AsyncOperationHandle<bool> ClearDependencyCacheAsync(object key)
        {
            return ClearDependencyCacheAsync(key, true);
        }

        public static AsyncOperationHandle<bool> ClearDependencyCacheAsync(object key, bool autoReleaseHandle)
        {
            string error = null;
            foreach (CatalogEntry entry in Entries(key, out bool _))
            {
                try
                {
                    ContentFileProvider.Delete(entry);
                }
                catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
                {
                    error = "Unable to delete the cached " + entry.File + ": " + e.Message;
                }
            }
            CompletedOperation op = new CompletedOperation("ClearCache(" + key + ")", error == null, error);
            op.AutoRelease = autoReleaseHandle;
            return ResourceManager.Start<bool>(op);
        }

        public static void Release(AsyncOperationHandle handle)
        {
            ResourceManager.Release(handle);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            ResourceManager.Release(handle);
        }

        /// <summary>
        /// Releases the load that gave this asset. A null asset is ignored.
        /// </summary>
        public static void Release<TObject>(TObject obj)
        {
            if (obj is null)
            {
                return;
            }
            if (obj is AsyncOperationHandle handle)
            {
                ResourceManager.Release(handle);
                return;
            }
            AsyncOperationBase op = ResourceManager.FindByResult(obj);
            if (op == null)
            {
                Debug.LogWarning("Addressables.Release(): " + obj + " was not loaded through Addressables or is already released");
                return;
            }
            ResourceManager.Release(op);
        }

        /// <summary>
        /// As in Unity, any call initializes Addressables if that has not happened yet.
        /// </summary>
        private static ContentCatalog Catalog()
        {
            if (catalog == null)
            {
                InitializeAsync();
            }
            return catalog;
        }

        private static List<CatalogEntry> Entries(object key, out bool allKnown)
        {
            ContentCatalog current = Catalog();
            if (current == null)
            {
                allKnown = false;
                return new List<CatalogEntry>();
            }
            return current.Resolve(key, out allKnown);
        }
    }
}
