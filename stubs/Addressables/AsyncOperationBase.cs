// Stand-in for Unity's AsyncOperationBase: the operation behind Addressables handles, with its
// reference count, outcome and Completed callbacks. Everything here runs on the main thread.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal abstract class AsyncOperationBase
    {
        private readonly List<(Delegate Original, Action Invoke)> completed = new List<(Delegate Original, Action Invoke)>();

        internal ResourceManager Manager { get; set; }

        /// <summary>
        /// The key under which the manager keeps the operation while it is referenced.
        /// </summary>
        internal object CacheKey { get; set; }

        internal int ReferenceCount { get; set; } = 1;

        internal bool AutoRelease { get; set; }

        internal bool IsDone { get; private set; }

        internal object Result { get; private set; }

        internal AsyncOperationStatus Status { get; private set; }

        internal float PercentComplete => IsDone ? 1f : Progress;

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

        internal bool Poll()
        {
            if (!IsDone)
            {
                Update();
            }
            return IsDone;
        }

        protected void Succeed(object result)
        {
            Finish(result, AsyncOperationStatus.Succeeded);
        }

        protected void Fail(string message)
        {
            Debug.LogWarning(GetType().Name + ": " + message);
            Finish(null, AsyncOperationStatus.Failed);
        }

        private void Finish(object result, AsyncOperationStatus status)
        {
            Result = result;
            Status = status;
            IsDone = true;
            Manager.OperationDone(this);
            foreach ((Delegate _, Action invoke) in completed)
            {
                invoke();
            }
            completed.Clear();
            if (AutoRelease && ReferenceCount > 0)
            {
                Manager.Release(this);
            }
        }

        /// <summary>
        /// As in Unity, a callback added to a finished operation runs at once.
        /// </summary>
        internal void AddCompleted(Delegate original, Action invoke)
        {
            if (IsDone)
            {
                invoke();
            }
            else
            {
                completed.Add((original, invoke));
            }
        }

        internal void RemoveCompleted(Delegate original)
        {
            int index = completed.FindLastIndex(c => Equals(c.Original, original));
            if (index >= 0)
            {
                completed.RemoveAt(index);
            }
        }
    }
}
