// Stand-in for Unity's Addressables content catalog: the entries of
// StreamingAssets/aa/catalog.json and the remote path their files are loaded from.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    internal sealed class ContentCatalog
    {
        [JsonProperty("remoteLoadPath")]
        public string RemoteLoadPath { get; set; } = "";

        [JsonProperty("entries")]
        public List<CatalogEntry> Entries { get; set; } = new List<CatalogEntry>();

        public static string CatalogPath => Path.Combine(Application.streamingAssetsPath, "aa", "catalog.json");

        /// <summary>
        /// Throws when the catalog is missing or unreadable.
        /// </summary>
        public static ContentCatalog Load()
        {
            ContentCatalog catalog = JsonConvert.DeserializeObject<ContentCatalog>(File.ReadAllText(CatalogPath));
            if (catalog == null || catalog.Entries == null)
            {
                throw new InvalidDataException("The catalog " + CatalogPath + " has no entries.");
            }
            catalog.Entries.RemoveAll(e => e == null || string.IsNullOrEmpty(e.Address) || string.IsNullOrEmpty(e.File));
            foreach (CatalogEntry entry in catalog.Entries)
            {
                entry.Labels ??= new List<string>();
            }
            catalog.RemoteLoadPath ??= "";
            return catalog;
        }

        public CatalogEntry Find(string address)
        {
            return Entries.Find(e => e.Address == address);
        }

        /// <summary>
        /// The entries a key stands for: an address, a label, a location, or any enumerable of
        /// those. allKnown tells whether every key matched something.
        /// </summary>
        public List<CatalogEntry> Resolve(object key, out bool allKnown)
        {
            List<CatalogEntry> result = new List<CatalogEntry>();
            allKnown = true;
            Collect(key, result, ref allKnown);
            return result;
        }

        private void Collect(object key, List<CatalogEntry> result, ref bool allKnown)
        {
            switch (key)
            {
                case null:
                    allKnown = false;
                    return;
                case string text:
                    CollectKey(text, result, ref allKnown);
                    return;
                case IResourceLocation location:
                    CollectKey(location.PrimaryKey, result, ref allKnown);
                    return;
                case IEnumerable keys:
                    foreach (object item in keys)
                    {
                        Collect(item, result, ref allKnown);
                    }
                    return;
                default:
                    CollectKey(key.ToString(), result, ref allKnown);
                    return;
            }
        }

        private void CollectKey(string key, List<CatalogEntry> result, ref bool allKnown)
        {
            bool found = false;
            foreach (CatalogEntry entry in Entries)
            {
                if (entry.Address == key || entry.Labels.Contains(key))
                {
                    found = true;
                    if (!result.Contains(entry))
                    {
                        result.Add(entry);
                    }
                }
            }
            if (!found)
            {
                allKnown = false;
            }
        }
    }
}
