// Stand-in for Unity's AsyncOperationHandle<TObject>: a typed view on an Addressables operation.
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly AsyncOperationBase m_InternalOp;

        internal AsyncOperationHandle(AsyncOperationBase op)
        {
            m_InternalOp = op;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.m_InternalOp);
        }

        public bool IsDone
        {
            get
            {
                m_InternalOp?.Poll();
                return m_InternalOp != null && m_InternalOp.IsDone;
            }
        }

        public TObject Result => IsDone && m_InternalOp.Result is TObject result ? result : default;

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

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_InternalOp != null && value != null)
                {
                    Action<AsyncOperationHandle<TObject>> callback = value;
                    m_InternalOp.AddCompleted(value, op => callback(new AsyncOperationHandle<TObject>(op)));
                }
            }
            remove
            {
                m_InternalOp?.RemoveCompleted(value);
            }
        }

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
