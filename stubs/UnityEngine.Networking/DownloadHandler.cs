// Stand-in for Unity's DownloadHandler and DownloadHandlerBuffer: receive the response body of a
// web request and keep it in memory.
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        /// <summary>
        /// The whole body, handed over on the main thread when the request ends; null after a
        /// connection error.
        /// </summary>
        public byte[] data { get; internal set; }

        public string text => Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
