// Stand-in for Unity's IResourceLocator: answers which locations belong to a key.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        /// <summary>
        /// Every address and every label.
        /// </summary>
        IEnumerable<object> Keys { get; }

        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }
}
