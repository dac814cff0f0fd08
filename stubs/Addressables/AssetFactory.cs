// Stand-in for the loading half of Unity's asset providers: makes the engine object for a
// content file's bytes.
using System;
using System.IO;
using UnityEngine.AddressableAssets;
using UnityEngine.Video;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    internal static class AssetFactory
    {
        private enum Kind
        {
            Image,
            Video,
            Audio,
            Text
        }

        /// <summary>
        /// Whether the entry can be loaded as type; null and object stand for any type.
        /// </summary>
        public static bool CanMake(CatalogEntry entry, Type type)
        {
            return Fitting(entry, type).HasValue;
        }

        /// <summary>
        /// Returns null when the entry cannot be made into the type.
        /// </summary>
        public static object Make(CatalogEntry entry, byte[] bytes, Type type)
        {
            Kind? kind = Fitting(entry, type);
            if (!kind.HasValue)
            {
                return null;
            }
            switch (kind.Value)
            {
                case Kind.Image:
                    Texture2D texture = new Texture2D(1, 1);
                    if (!texture.LoadImage(bytes))
                    {
                        return null;
                    }
                    texture.name = entry.Address;
                    if (type == typeof(Texture2D))
                    {
                        return texture;
                    }
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = entry.Address;
                    return sprite;
                case Kind.Video:
                    return new VideoClip(entry.Address, entry.Length);
                case Kind.Audio:
                    return new AudioClip(entry.Address, (float)entry.Length);
                default:
                    return new TextAsset(entry.Address, bytes);
            }
        }

        /// <summary>
        /// The kind to make for a request of type, or null if the file does not fit it. A .bin
        /// file is raw data: it fits video, audio and text requests, and for an untyped request
        /// its address (_vid, _aud) tells what it is.
        /// </summary>
        private static Kind? Fitting(CatalogEntry entry, Type type)
        {
            string extension = Path.GetExtension(entry.File).ToLowerInvariant();
            bool raw = extension == ".bin";
            Kind natural = NaturalKind(entry, extension);
            if (type == null || type == typeof(object) || type == typeof(Object))
            {
                return natural;
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D))
            {
                return natural == Kind.Image ? Kind.Image : (Kind?)null;
            }
            if (type == typeof(VideoClip))
            {
                return natural == Kind.Video || raw ? Kind.Video : (Kind?)null;
            }
            if (type == typeof(AudioClip))
            {
                return natural == Kind.Audio || raw ? Kind.Audio : (Kind?)null;
            }
            if (type == typeof(TextAsset))
            {
                return natural == Kind.Text || raw ? Kind.Text : (Kind?)null;
            }
            return null;
        }

        private static Kind NaturalKind(CatalogEntry entry, string extension)
        {
            switch (extension)
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                    return Kind.Image;
                case ".mp4":
                case ".mov":
                case ".webm":
                case ".m4v":
                    return Kind.Video;
                case ".wav":
                case ".mp3":
                case ".ogg":
                case ".m4a":
                    return Kind.Audio;
                case ".bin":
                    if (entry.Address.Contains("_vid"))
                    {
                        return Kind.Video;
                    }
                    if (entry.Address.Contains("_aud"))
                    {
                        return Kind.Audio;
                    }
                    return Kind.Text;
                default:
                    return Kind.Text;
            }
        }
    }
}
