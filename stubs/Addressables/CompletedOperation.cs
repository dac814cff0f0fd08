// Stand-in for Unity's CompletedOperation: an operation whose outcome is known when it starts
// (initialization, download sizes, clearing the cache).
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class CompletedOperation : AsyncOperationBase
    {
        private readonly string name;
        private readonly object result;
        private readonly string error;

        /// <summary>
        /// A null error means success.
        /// </summary>
        public CompletedOperation(string name, object result, string error)
        {
            this.name = name;
            this.result = result;
            this.error = error;
        }

        public override string DebugName => name;

        internal override void Execute()
        {
            if (error == null)
            {
                Succeed(result);
            }
            else
            {
                Fail(error);
            }
        }
    }
}
