// Stand-in for Unity's AsyncOperationHandle: a view on an Addressables operation. A coroutine
// can yield it (it is an IEnumerator that runs until the operation is done).
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle : IEnumerator
    {
        private readonly AsyncOperationBase m_InternalOp;

        /// <summary>
        /// Non-public, as in Unity; AddressablesRemoteLoader reaches it through reflection.
        /// </summary>
        internal AsyncOperationHandle(AsyncOperationBase op)
        {
            m_InternalOp = op;
        }

        internal AsyncOperationBase InternalOp => m_InternalOp;

        public bool IsDone
        {
            get
            {
                m_InternalOp?.Poll();
                return m_InternalOp != null && m_InternalOp.IsDone;
            }
        }

        public object Result => IsDone ? m_InternalOp.Result : null;

        public AsyncOperationStatus Status => IsDone ? m_InternalOp.Status : AsyncOperationStatus.None;

        public Exception OperationException => IsDone ? m_InternalOp.OperationException : null;

        public float PercentComplete
        {
            get
            {
                m_InternalOp?.Poll();
                return m_InternalOp == null ? 0f : m_InternalOp.PercentComplete;
            }
        }

        public string DebugName => m_InternalOp == null ? "InvalidHandle" : m_InternalOp.DebugName;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                if (m_InternalOp != null && value != null)
                {
                    Action<AsyncOperationHandle> callback = value;
                    m_InternalOp.AddCompleted(value, op => callback(new AsyncOperationHandle(op)));
                }
            }
            remove
            {
                m_InternalOp?.RemoveCompleted(value);
            }
        }

        /// <summary>
        /// False for a default handle and once every reference has been released.
        /// </summary>
        public bool IsValid()
        {
            return m_InternalOp != null && m_InternalOp.ReferenceCount > 0;
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
        }
    }
}
