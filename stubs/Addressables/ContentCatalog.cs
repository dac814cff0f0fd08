// Stand-in for Unity's Addressables content catalog: the entries of
// StreamingAssets/aa/catalog.json (an address, its file on the content server, the file's size,
// its labels and, for clips, their length) and the remote path their files are loaded from.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.AddressableAssets
{
    internal sealed class ContentCatalog
    {
        public string RemoteLoadPath { get; set; }

        public List<CatalogEntry> Entries { get; set; }

        public static ContentCatalog Load()
        {
            return JsonConvert.DeserializeObject<ContentCatalog>(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "aa", "catalog.json")));
        }

        public CatalogEntry Find(object address)
        {
            return Entries.Find(e => Equals(e.Address, address));
        }

        /// <summary>
        /// The entries a key stands for: an address, a label, or an enumerable of those.
        /// </summary>
        public List<CatalogEntry> Resolve(object key)
        {
            List<string> keys = key is string text ? new List<string> { text } : ((IEnumerable)key).Cast<string>().ToList();
            return Entries.FindAll(e => keys.Contains(e.Address) || e.Labels.Exists(keys.Contains));
        }
    }

    internal sealed class CatalogEntry
    {
        public string Address { get; set; }

        public string File { get; set; }

        public long Size { get; set; }

        public List<string> Labels { get; set; }

        /// <summary>
        /// Seconds, for video and audio clips.
        /// </summary>
        public double Length { get; set; }
    }
}
