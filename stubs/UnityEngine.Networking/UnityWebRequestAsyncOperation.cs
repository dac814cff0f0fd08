// Stand-in for Unity's UnityWebRequestAsyncOperation: what SendWebRequest returns; a coroutine
// that yields it waits until the request has ended.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public override bool isDone => webRequest.isDone;

        public override float progress => webRequest.downloadProgress;
    }
}
