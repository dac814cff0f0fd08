// Stand-in for Unity's UnityEventBase. Listeners added in the scene (the Inspector's) come first,
// survive RemoveAllListeners and are carried over to Instantiate's copies, pointed at the copy
// where their target was copied; listeners added from code are not copied.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneFor(IDictionary<object, object> copies);
    }

    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        private readonly List<TAction> persistentListeners = new List<TAction>();
        private readonly List<TAction> runtimeListeners = new List<TAction>();

        public void AddListener(TAction call)
        {
            runtimeListeners.Add(call);
        }

        public void RemoveListener(TAction call)
        {
            runtimeListeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            runtimeListeners.Clear();
        }

        /// <summary>
        /// Stand-in only: a listener wired in the scene, as the Inspector would.
        /// </summary>
        public void AddPersistentListener(TAction call)
        {
            persistentListeners.Add(call);
        }

        protected IEnumerable<TAction> Listeners()
        {
            List<TAction> all = new List<TAction>(persistentListeners);
            all.AddRange(runtimeListeners);
            return all;
        }

        internal override UnityEventBase CloneFor(IDictionary<object, object> copies)
        {
            UnityEventBase<TAction> clone = (UnityEventBase<TAction>)Activator.CreateInstance(GetType());
            foreach (TAction call in persistentListeners)
            {
                if (call.Target != null && copies.TryGetValue(call.Target, out object copy))
                {
                    clone.persistentListeners.Add((TAction)Delegate.CreateDelegate(typeof(TAction), copy, call.Method));
                }
                else
                {
                    clone.persistentListeners.Add(call);
                }
            }
            return clone;
        }
    }
}
