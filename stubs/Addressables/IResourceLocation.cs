// Stand-in for Unity's IResourceLocation: where one catalog entry's content comes from.
namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        /// <summary>
        /// The entry's address.
        /// </summary>
        string PrimaryKey { get; }
    }
}
