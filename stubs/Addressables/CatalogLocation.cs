// Stand-in for Unity's ResourceLocationBase: the location of one catalog entry.
using UnityEngine.AddressableAssets;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    internal sealed class CatalogLocation : IResourceLocation
    {
        public CatalogLocation(CatalogEntry entry)
        {
            Entry = entry;
        }

        public CatalogEntry Entry { get; }

        public string PrimaryKey => Entry.Address;

        public override string ToString()
        {
            return Entry.Address;
        }
    }
}
