// Stand-in for Unity's DownloadHandlerBuffer: keeps the response body in memory.
using System;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private byte[] received = Array.Empty<byte>();

        protected override byte[] GetData()
        {
            return received;
        }

        internal override void ReceiveData(byte[] body)
        {
            received = body ?? Array.Empty<byte>();
        }
    }
}
