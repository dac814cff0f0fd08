// Stand-in for Unity's ResourceManager: keeps the live Addressables operations, counts their
// references and drives the unfinished ones from the player's busy poll.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        /// <summary>
        /// Every operation that still has references. The name and the IDictionary shape are
        /// relied on: AddressablesRemoteLoader reads the field through reflection.
        /// </summary>
        private readonly Dictionary<object, AsyncOperationBase> m_AssetOperationCache = new Dictionary<object, AsyncOperationBase>();

        private readonly List<AsyncOperationBase> running = new List<AsyncOperationBase>();
        private readonly Func<bool> busyCheck;

        internal ResourceManager()
        {
            busyCheck = PollRunning;
        }

        /// <summary>
        /// Drops one reference; at none the handle turns invalid.
        /// </summary>
        public void Release(AsyncOperationHandle handle)
        {
            Release(handle.InternalOp);
        }

        /// <summary>
        /// Tracks the operation under key (a fresh key when null) and starts it.
        /// </summary>
        internal AsyncOperationBase Start(AsyncOperationBase op, object key = null)
        {
            op.Manager = this;
            op.CacheKey = key ?? new object();
            m_AssetOperationCache[op.CacheKey] = op;
            op.Execute();
            if (!op.IsDone)
            {
                running.Add(op);
                if (!Player.BusyChecks.Contains(busyCheck))
                {
                    Player.BusyChecks.Add(busyCheck);
                }
            }
            return op;
        }

        /// <summary>
        /// The live, not failed operation kept under key, with one more reference; null if none.
        /// A failed one is moved aside so that a new attempt can take the key.
        /// </summary>
        internal AsyncOperationBase Share(object key)
        {
            if (!m_AssetOperationCache.TryGetValue(key, out AsyncOperationBase op))
            {
                return null;
            }
            if (op.Status == AsyncOperationStatus.Failed)
            {
                m_AssetOperationCache.Remove(key);
                op.CacheKey = new object();
                m_AssetOperationCache[op.CacheKey] = op;
                return null;
            }
            op.ReferenceCount++;
            return op;
        }

        /// <summary>
        /// The live operation whose result is asset, if any.
        /// </summary>
        internal AsyncOperationBase FindByResult(object asset)
        {
            foreach (AsyncOperationBase op in m_AssetOperationCache.Values)
            {
                if (ReferenceEquals(op.Result, asset))
                {
                    return op;
                }
            }
            return null;
        }

        internal void Release(AsyncOperationBase op)
        {
            op.ReferenceCount--;
            if (op.ReferenceCount == 0)
            {
                m_AssetOperationCache.Remove(op.CacheKey);
            }
        }

        /// <summary>
        /// Drops every operation, as a new process starts without any.
        /// </summary>
        internal void Forget()
        {
            m_AssetOperationCache.Clear();
            running.Clear();
        }

        internal void OperationDone(AsyncOperationBase op)
        {
            running.Remove(op);
        }

        /// <summary>
        /// The player's busy check: moves every unfinished operation on and tells whether any is
        /// still running. Released operations run on to their end, so that started downloads
        /// still land in the cache.
        /// </summary>
        private bool PollRunning()
        {
            foreach (AsyncOperationBase op in running.ToArray())
            {
                op.Poll();
            }
            return running.Count > 0;
        }
    }
}
