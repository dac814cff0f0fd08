// Stand-in for Unity's DownloadHandler: receives the response body of a web request.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data => GetData();

        public string text => GetText();

        protected virtual byte[] GetData()
        {
            return null;
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Stand-in only: the whole body, handed over on the main thread when the request ends.
        /// </summary>
        internal virtual void ReceiveData(byte[] body)
        {
        }

        public void Dispose()
        {
        }
    }
}
