// Stand-in for Unity's AssetBundleProvider and its download cache: content files kept under
// persistentDataPath/aa/ and fetched from the catalog's remote load path when missing.
using System.IO;
using UnityEngine.AddressableAssets;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    internal static class ContentFileProvider
    {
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
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath(entry)));
            File.WriteAllBytes(CachePath(entry), bytes);
        }

        internal static void Delete(CatalogEntry entry)
        {
            if (File.Exists(CachePath(entry)))
            {
                File.Delete(CachePath(entry));
            }
        }

        private static string CachePath(CatalogEntry entry)
        {
            return Path.Combine(Application.persistentDataPath, "aa", entry.File);
        }
    }
}
