// Stand-in for Unity's AsyncOperationHandle and AsyncOperationHandle<TObject>: views on an
// Addressables operation. Looking at IsDone moves the operation on.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle
    {
        /// <summary>
        /// Non-public, as in Unity; AddressablesRemoteLoader reaches it through reflection.
        /// </summary>
        internal AsyncOperationHandle(AsyncOperationBase op)
        {
            InternalOp = op;
        }

        internal AsyncOperationBase InternalOp { get; }

        public bool IsDone => InternalOp.Poll();

        public object Result => InternalOp.Result;

        public AsyncOperationStatus Status => InternalOp.Status;

        public float PercentComplete => InternalOp.PercentComplete;

        /// <summary>
        /// False once every reference has been released.
        /// </summary>
        public bool IsValid()
        {
            return InternalOp.ReferenceCount > 0;
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(AsyncOperationBase op)
        {
            InternalOp = op;
        }

        internal AsyncOperationBase InternalOp { get; }

        public bool IsDone => InternalOp.Poll();

        public TObject Result => InternalOp.Result is TObject result ? result : default;

        public AsyncOperationStatus Status => InternalOp.Status;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOperationHandle<TObject> handle = this;
                InternalOp.AddCompleted(value, () => value(handle));
            }
            remove
            {
                InternalOp.RemoveCompleted(value);
            }
        }
    }
}
