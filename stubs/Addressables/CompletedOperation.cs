// Stand-in for Unity's CompletedOperation: an operation whose result is known when it starts
// (initialization, download sizes, clearing the cache).
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class CompletedOperation : AsyncOperationBase
    {
        private readonly object result;

        public CompletedOperation(object result)
        {
            this.result = result;
        }

        internal override void Execute()
        {
            Succeed(result);
        }
    }
}
