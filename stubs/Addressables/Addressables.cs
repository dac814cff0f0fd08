// Stand-in for Unity's Addressables: a small replacement driven by StreamingAssets/aa/catalog.json,
// with a local cache under persistentDataPath/aa/ filled from the catalog's remote load path.
using System.Collections.Generic;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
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
            catalog = ContentCatalog.Load();
            locators.Clear();
            locators.Add(new CatalogLocator(catalog));
            return new AsyncOperationHandle<IResourceLocator>(ResourceManager.Start(new CompletedOperation(locators[0])));
        }

        /// <summary>
        /// Loads of the same address and type share one operation while it is referenced.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            object cacheKey = (key, typeof(TObject));
            AsyncOperationBase op = ResourceManager.Share(cacheKey)
                ?? ResourceManager.Start(new LoadAssetOperation(key, catalog.Find(key), typeof(TObject), catalog.RemoteLoadPath), cacheKey);
            return new AsyncOperationHandle<TObject>(op);
        }

        /// <summary>
        /// Bytes of the matching entries not cached yet. key is an address, a label, or an
        /// enumerable of those.
        /// </summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            long size = 0;
            foreach (CatalogEntry entry in catalog.Resolve(key))
            {
                if (!ContentFileProvider.IsCached(entry))
                {
                    size += entry.Size;
                }
            }
            return new AsyncOperationHandle<long>(ResourceManager.Start(new CompletedOperation(size)));
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle)
        {
            DownloadDependenciesOperation op = new DownloadDependenciesOperation(catalog.Resolve(key), catalog.RemoteLoadPath);
            op.AutoRelease = autoReleaseHandle;
            return new AsyncOperationHandle(ResourceManager.Start(op));
        }

        /// <summary>
        /// Deletes the matching entries from the local cache; done at once and released.
        /// </summary>
        public static AsyncOperationHandle<bool> ClearDependencyCacheAsync(object key)
        {
            foreach (CatalogEntry entry in catalog.Resolve(key))
            {
                ContentFileProvider.Delete(entry);
            }
            CompletedOperation op = new CompletedOperation(true);
            op.AutoRelease = true;
            return new AsyncOperationHandle<bool>(ResourceManager.Start(op));
        }

        public static void Release(AsyncOperationHandle handle)
        {
            ResourceManager.Release(handle);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            ResourceManager.Release(handle.InternalOp);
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
            AsyncOperationBase op = ResourceManager.FindByResult(obj);
            if (op == null)
            {
                Debug.LogWarning("Addressables.Release(): " + obj + " was not loaded through Addressables or is already released");
                return;
            }
            ResourceManager.Release(op);
        }
    }
}
