// Stand-in for Unity's ProviderOperation for LoadAssetAsync: an asset read from the local cache,
// or downloaded into it first, and made into the requested type.
using System;
using System.IO;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class LoadAssetOperation : AsyncOperationBase
    {
        private readonly object key;
        private readonly CatalogEntry entry;
        private readonly Type type;
        private readonly string remoteLoadPath;
        private FileDownload download;

        public LoadAssetOperation(object key, CatalogEntry entry, Type type, string remoteLoadPath)
        {
            this.key = key;
            this.entry = entry;
            this.type = type;
            this.remoteLoadPath = remoteLoadPath;
        }

        public override string DebugName => "Resource<" + type.Name + ">(" + key + ")";

        protected override float Progress => download == null ? 0f : download.Progress;

        internal override void Execute()
        {
            if (entry == null)
            {
                Fail("InvalidKeyException: no location found for key " + key + " and type " + type.Name);
                return;
            }
            if (!AssetFactory.CanMake(entry, type))
            {
                Fail(entry.File + " cannot be loaded as " + type.Name);
                return;
            }
            if (ContentFileProvider.IsCached(entry))
            {
                byte[] bytes;
                try
                {
                    bytes = ContentFileProvider.ReadCached(entry);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Fail("Unable to read the cached " + entry.File + ": " + e.Message);
                    return;
                }
                MakeAsset(bytes);
                return;
            }
            download = ContentFileProvider.Download(entry, remoteLoadPath);
        }

        protected override void Update()
        {
            if (download == null || !download.Poll())
            {
                return;
            }
            if (download.Succeeded)
            {
                MakeAsset(download.Bytes);
            }
            else
            {
                Fail(download.Error);
            }
        }

        private void MakeAsset(byte[] bytes)
        {
            object asset = AssetFactory.Make(entry, bytes, type);
            if (asset == null)
            {
                Fail(entry.File + " cannot be loaded as " + type.Name);
            }
            else
            {
                Succeed(asset);
            }
        }
    }
}
