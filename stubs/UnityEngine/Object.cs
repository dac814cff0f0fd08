// Stand-in for Unity's UnityEngine.Object: names, Instantiate, Destroy, FindObjectOfType, and the
// engine's rule that a destroyed object compares equal to null.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;

        internal bool destroyed;

        public virtual string name
        {
            // A destroyed object still gives its name here, whereas Unity throws a
            // MissingReferenceException when the name of a destroyed object is read.
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return destroyed;
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // The short type name is used here, whereas Unity writes the namespace-qualified name,
            // as in "Main Camera (UnityEngine.Camera)".
            return name + " (" + GetType().Name + ")";
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        /// <summary>
        /// As in Unity, the object goes at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Player.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Player.DestroyNow(obj);
        }

        /// <summary>
        /// The body is empty in this stub, whereas Unity keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Player.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    return self;
                }
                foreach (Component c in go.components)
                {
                    if (c is T found)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
