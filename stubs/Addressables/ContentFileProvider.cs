// Stand-in for Unity's AssetBundleProvider and its download cache: content files kept under
// persistentDataPath/aa/ and fetched from the catalog's remote load path when missing.
using System.IO;
using UnityEngine.AddressableAssets;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public static class ContentFileProvider
    {
        public static string CacheFolder => Path.Combine(Application.persistentDataPath, "aa");

        /// <summary>
        /// A file counts as cached only when it has the size the catalog gives.
        /// </summary>
        internal static bool IsCached(CatalogEntry entry)
        {
            FileInfo file = new FileInfo(CachePath(entry));
            return file.Exists && file.Length == entry.Size;
        }

        internal static byte[] ReadCached(CatalogEntry entry)
        {
            return File.ReadAllBytes(CachePath(entry));
        }

        internal static void Store(CatalogEntry entry, byte[] bytes)
        {
            Directory.CreateDirectory(CacheFolder);
            string path = CachePath(entry);
            string temporary = path + ".part";
            File.WriteAllBytes(temporary, bytes);
            File.Move(temporary, path, true);
        }

        internal static void Delete(CatalogEntry entry)
        {
            string path = CachePath(entry);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        internal static FileDownload Download(CatalogEntry entry, string remoteLoadPath)
        {
            return new FileDownload(entry, remoteLoadPath + entry.File);
        }

        private static string CachePath(CatalogEntry entry)
        {
            return Path.Combine(CacheFolder, Path.GetFileName(entry.File));
        }
    }
}
