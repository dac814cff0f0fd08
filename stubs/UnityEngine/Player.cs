// Stand-in for the Unity player loop: lifecycle messages (Awake, OnEnable, Start, Update,
// OnDisable, OnDestroy), coroutines and the frame clock. The player program calls Frame() or
// Settle(); everything else here is called by the other stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrameTime;

        /// <summary>
        /// Checks that tell Settle something is still going on besides coroutines, such as a web
        /// request or a playing video.
        /// </summary>
        public static readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();

        public static int frameCount { get; private set; }

        public static bool Busy
        {
            get
            {
                if (coroutines.Exists(c => !c.Done))
                {
                    return true;
                }
                foreach (Func<bool> check in BusyChecks)
                {
                    if (check())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Destroys every scene object and forgets all state, so that a new scene can be built.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            sceneObjects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            AddressableAssets.Addressables.ResourceManager.Forget();
        }

        /// <summary>
        /// Runs frames until nothing is pending or maxSeconds of real time have passed, then a few
        /// more so that Start and Update see the outcome.
        /// </summary>
        public static void Settle(float maxSeconds = 20f)
        {
            double end = clock.Elapsed.TotalSeconds + maxSeconds;
            do
            {
                Frame();
                Thread.Sleep(2);
            }
            while (Busy && clock.Elapsed.TotalSeconds < end);
            for (int i = 0; i < 3; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = frameCount == 0 ? 0.02f : (float)Math.Min(now - lastFrameTime, 0.333);
            Time.time += Time.deltaTime;
            lastFrameTime = now;
            frameCount++;

            List<Behaviour> behaviours = ActiveBehaviours();
            foreach (Behaviour mb in behaviours)
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // Only Start and Update are sent each frame; Unity also sends FixedUpdate and
            // LateUpdate, which this loop never calls.
            foreach (Behaviour mb in behaviours)
            {
                if (mb.isActiveAndEnabled)
                {
                    Send(mb, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.Ready)
                {
                    coroutine.Advance();
                }
            }
            coroutines.RemoveAll(c => c.Done);
            foreach (Object obj in destroyQueue.ToArray())
            {
                DestroyNow(obj);
            }
            destroyQueue.Clear();
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return sceneObjects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            sceneObjects.Add(go);
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
            coroutine.Advance();
        }

        private static List<Behaviour> ActiveBehaviours()
        {
            List<Behaviour> result = new List<Behaviour>();
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Behaviour b)
                        {
                            result.Add(b);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Awake once, then OnEnable if enabled; called when the component's object becomes active
        /// or the component is added to an active object or enabled.
        /// </summary>
        internal static void Activate(Component component)
        {
            if (!(component is Behaviour behaviour) || component.destroyed)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enabledCalled && component.gameObject.activeInHierarchy && !component.destroyed)
            {
                behaviour.enabledCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Deactivate(Component component, bool objectDeactivated)
        {
            if (!(component is Behaviour behaviour))
            {
                return;
            }
            if (behaviour.enabledCalled)
            {
                behaviour.enabledCalled = false;
                Send(behaviour, "OnDisable");
            }
            if (objectDeactivated && behaviour is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Sends the activation messages to the subtree of go when its activeInHierarchy differs
        /// from before.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            foreach (GameObject child in Subtree(go))
            {
                foreach (Component c in child.components.ToArray())
                {
                    if (now && child.activeInHierarchy)
                    {
                        Activate(c);
                    }
                    else if (!now && !child.activeInHierarchy)
                    {
                        Deactivate(c, true);
                    }
                }
            }
        }

        private static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> result = new List<GameObject> { root };
            for (int i = 0; i < result.Count; i++)
            {
                foreach (Transform child in result[i].transform.children)
                {
                    result.Add(child.gameObject);
                }
            }
            return result;
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> subtree = Subtree(go);
                foreach (GameObject child in subtree)
                {
                    foreach (Component c in child.components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                }
                go.transform.AttachSilently(null);
                foreach (GameObject child in subtree)
                {
                    child.destroyed = true;
                    sceneObjects.Remove(child);
                }
            }
            else if (obj is Component component)
            {
                // A Transform is removed like any other component here, whereas Unity refuses to
                // destroy a Transform and logs an error instead.
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour behaviour)
            {
                Deactivate(c, true);
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Calls a message method by name, private ones of base classes included, as Unity does. A
        /// Start that is a coroutine is started as one. Exceptions are logged, not thrown.
        /// </summary>
        private static void Send(Behaviour target, string message)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, null);
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // and Awake included, whereas Unity runs only Start and certain event messages as
                // coroutines and reports an error for an Update written as one.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
