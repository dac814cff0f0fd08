// Stand-in for one entry of Unity's Addressables content catalog: an address, its file on the
// content server, the file's size, its labels and, for clips, their length.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.AddressableAssets
{
    internal sealed class CatalogEntry
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("file")]
        public string File { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("labels")]
        public List<string> Labels { get; set; } = new List<string>();

        /// <summary>
        /// Seconds, for video and audio clips.
        /// </summary>
        [JsonProperty("length")]
        public double Length { get; set; }
    }
}
