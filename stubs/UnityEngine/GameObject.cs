// Stand-in for Unity's GameObject: components, activation and the hierarchy through its transform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        /// <summary>
        /// Stand-in only: marks the root of a prefab asset. Assets are never part of the scene,
        /// so their objects are not active and get no lifecycle calls; Instantiate makes scene
        /// copies of them.
        /// </summary>
        public bool isPrefabAsset;

        internal bool building;

        public Transform transform { get; }

        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas a GameObject made with new in Unity
            // gets a plain Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Player.Register(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active || building)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null ? !isPrefabAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Player.ActiveChanged(this, was);
        }

        internal void SetActiveSilently(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!required.m_Type0.IsAbstract && GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
            {
                Player.Activate(component);
            }
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy && !isPrefabAsset)
            {
                return default;
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isPrefabAsset)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }
    }
}
