// Stand-in for Unity's ProviderOperation for LoadAssetAsync and the loading half of its asset
// providers: an asset read from the local cache, or downloaded into it first, and made into the
// requested type.
using System;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.Video;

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

        internal override void Execute()
        {
            if (entry == null)
            {
                Fail("InvalidKeyException: no location found for key " + key);
            }
            else if (ContentFileProvider.IsCached(entry))
            {
                MakeAsset(ContentFileProvider.ReadCached(entry));
            }
            else
            {
                download = new FileDownload(entry, remoteLoadPath);
            }
        }

        protected override void Update()
        {
            if (!download.Poll())
            {
                return;
            }
            if (download.Bytes != null)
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
            object asset = Make(bytes);
            if (asset == null)
            {
                Fail(entry.File + " cannot be loaded as " + type.Name);
            }
            else
            {
                Succeed(asset);
            }
        }

        /// <summary>
        /// A Sprite from an image file; clips and text from any file. Null for anything else.
        /// </summary>
        private object Make(byte[] bytes)
        {
            if (type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(1, 1);
                if (!texture.LoadImage(bytes))
                {
                    return null;
                }
                texture.name = entry.Address;
                // The sprite gets a fixed centred pivot and default pixels per unit, unlike Unity,
                // where a loaded sprite keeps its import settings.
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = entry.Address;
                return sprite;
            }
            if (type == typeof(VideoClip))
            {
                // The file's bytes go unused for clips, unlike Unity, which loads a clip from the
                // downloaded content.
                return new VideoClip(entry.Address, entry.Length);
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip(entry.Address);
            }
            if (type == typeof(TextAsset))
            {
                return new TextAsset(entry.Address, bytes);
            }
            return null;
        }
    }
}
