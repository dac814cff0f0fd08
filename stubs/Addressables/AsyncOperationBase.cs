// Stand-in for Unity's AsyncOperationBase: the operation behind Addressables handles, with its
// reference count, outcome and Completed callbacks. Everything here runs on the main thread.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal abstract class AsyncOperationBase
    {
        private readonly List<KeyValuePair<Delegate, Action<AsyncOperationBase>>> completed = new List<KeyValuePair<Delegate, Action<AsyncOperationBase>>>();

        internal ResourceManager Manager { get; set; }

        /// <summary>
        /// The key under which the manager keeps the operation while it is referenced.
        /// </summary>
        internal object CacheKey { get; set; }

        internal int ReferenceCount { get; set; } = 1;

        internal bool AutoRelease { get; set; }

        public bool IsDone { get; private set; }

        public object Result { get; private set; }

        public AsyncOperationStatus Status { get; private set; }

        public Exception OperationException { get; private set; }

        public float PercentComplete => IsDone ? 1f : Mathf.Clamp01(Progress);

        public abstract string DebugName { get; }

        protected virtual float Progress => 0f;

        /// <summary>
        /// Begins the work; it may complete the operation at once.
        /// </summary>
        internal abstract void Execute();

        /// <summary>
        /// Called while not done, whenever someone looks at the operation or the player polls.
        /// </summary>
        protected virtual void Update()
        {
        }

        internal void Poll()
        {
            if (!IsDone)
            {
                Update();
            }
        }

        protected void Succeed(object result)
        {
            Finish(result, AsyncOperationStatus.Succeeded, null);
        }

        protected void Fail(string message)
        {
            Debug.LogWarning(GetType().Name + " (" + DebugName + "): " + message);
            Finish(null, AsyncOperationStatus.Failed, new Exception(message));
        }

        private void Finish(object result, AsyncOperationStatus status, Exception exception)
        {
            if (IsDone)
            {
                return;
            }
            Result = result;
            Status = status;
            OperationException = exception;
            IsDone = true;
            Manager?.OperationDone(this);
            KeyValuePair<Delegate, Action<AsyncOperationBase>>[] callbacks = completed.ToArray();
            completed.Clear();
            foreach (KeyValuePair<Delegate, Action<AsyncOperationBase>> callback in callbacks)
            {
                Invoke(callback.Value);
            }
            if (AutoRelease && ReferenceCount > 0)
            {
                Manager?.Release(this);
            }
        }

        /// <summary>
        /// As in Unity, a callback added to a finished operation runs at once.
        /// </summary>
        internal void AddCompleted(Delegate original, Action<AsyncOperationBase> invoke)
        {
            if (IsDone)
            {
                Invoke(invoke);
            }
            else
            {
                completed.Add(new KeyValuePair<Delegate, Action<AsyncOperationBase>>(original, invoke));
            }
        }

        internal void RemoveCompleted(Delegate original)
        {
            int index = completed.FindIndex(c => Equals(c.Key, original));
            if (index >= 0)
            {
                completed.RemoveAt(index);
            }
        }

        private void Invoke(Action<AsyncOperationBase> callback)
        {
            try
            {
                callback(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public override string ToString()
        {
            return DebugName;
        }
    }
}
