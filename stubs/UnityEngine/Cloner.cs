// Stand-in for what Unity's Instantiate does: a deep copy of a GameObject hierarchy whose
// serialized fields are copied, with references into the copied hierarchy pointed at the copies
// and every UnityEvent a new instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject sourceRoot = original is GameObject go ? go : ((Component)original).gameObject;
            Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copyRoot = CopyStructure(sourceRoot, null, copies);
            copyRoot.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(copies))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, copies);
                }
            }
            copyRoot.transform.AttachSilently(parent);
            copyRoot.building = false;
            if (copyRoot.activeInHierarchy)
            {
                Player.ActiveChanged(copyRoot, false);
            }
            return (Object)copies[original];
        }

        private static GameObject CopyStructure(GameObject source, Transform parent, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(source.name) { building = parent == null };
            copy.SetActiveSilently(source.activeSelf);
            copy.transform.AttachSilently(parent);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                copies[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyStructure(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> copies)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || (field.Attributes & FieldAttributes.NotSerialized) != 0 || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    field.SetValue(target, CopyValue(field.GetValue(source), copies));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            switch (value)
            {
                case null:
                    // A null field stays null in the copy, whereas Unity's serializer gives a null
                    // field of a plain [Serializable] class a new default instance.
                    return null;
                case Object obj:
                    return copies.TryGetValue(obj, out object copy) ? copy : obj;
                case UnityEventBase unityEvent:
                    return unityEvent.CloneFor(copies);
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, copies));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type))
            {
                // The copy keeps the value's runtime type. Unity, without [SerializeReference],
                // would rebuild it as the field's declared type, dropping any subclass.
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, copies);
                return copy;
            }
            // Anything else, delegates included, is the same instance in original and copy. Unity
            // does not serialize delegate fields, so it copies no such field at all.
            return value;
        }
    }
}
