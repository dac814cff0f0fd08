// Stand-in for Unity's UnityWebRequestAsyncOperation: what SendWebRequest returns; a coroutine
// that yields it waits until the request has ended.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone => request.isDone;
    }
}
