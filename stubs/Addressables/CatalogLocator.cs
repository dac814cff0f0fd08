// Stand-in for Unity's ResourceLocationMap and ResourceLocationBase: the locator built from the
// content catalog and the locations it gives, one per catalog entry.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    internal sealed class CatalogLocator : IResourceLocator
    {
        private readonly ContentCatalog catalog;

        public CatalogLocator(ContentCatalog catalog)
        {
            this.catalog = catalog;
        }

        /// <summary>
        /// The addresses, then the labels, each once.
        /// </summary>
        public IEnumerable<object> Keys => catalog.Entries.Select(e => e.Address).Concat(catalog.Entries.SelectMany(e => e.Labels)).Distinct().ToList();

        /// <summary>
        /// A key is an address or a label. The type is not looked at: the only caller asks for
        /// object.
        /// </summary>
        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            locations = catalog.Resolve(key).Select(e => (IResourceLocation)new CatalogLocation(e.Address)).ToList();
            return locations.Count > 0;
        }
    }

    internal sealed class CatalogLocation : IResourceLocation
    {
        public CatalogLocation(string address)
        {
            PrimaryKey = address;
        }

        public string PrimaryKey { get; }
    }
}
