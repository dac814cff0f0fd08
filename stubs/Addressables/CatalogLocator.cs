// Stand-in for Unity's ResourceLocationMap: the locator built from the content catalog.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    internal sealed class CatalogLocator : IResourceLocator
    {
        private readonly ContentCatalog catalog;

        public CatalogLocator(ContentCatalog catalog)
        {
            this.catalog = catalog;
        }

        public IEnumerable<object> Keys
        {
            get
            {
                List<object> keys = new List<object>();
                HashSet<string> seen = new HashSet<string>();
                foreach (CatalogEntry entry in catalog.Entries)
                {
                    if (seen.Add(entry.Address))
                    {
                        keys.Add(entry.Address);
                    }
                }
                foreach (CatalogEntry entry in catalog.Entries)
                {
                    foreach (string label in entry.Labels)
                    {
                        if (seen.Add(label))
                        {
                            keys.Add(label);
                        }
                    }
                }
                return keys;
            }
        }

        /// <summary>
        /// A key is an address or a label; type, unless null or object, keeps only the entries
        /// that can be loaded as that type.
        /// </summary>
        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            locations = null;
            if (!(key is string text))
            {
                return false;
            }
            List<IResourceLocation> found = new List<IResourceLocation>();
            foreach (CatalogEntry entry in catalog.Entries)
            {
                if ((entry.Address == text || entry.Labels.Contains(text)) && AssetFactory.CanMake(entry, type))
                {
                    found.Add(new CatalogLocation(entry));
                }
            }
            if (found.Count == 0)
            {
                return false;
            }
            locations = found;
            return true;
        }
    }
}
