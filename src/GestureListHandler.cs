using System.Collections.Generic;
using Newtonsoft.Json;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{

    /// <summary>
    /// Each list is stored as JSON under its own PlayerPrefs key, the list name. The names of all
    /// lists are stored under gestureListCollectionKey. Lists are cached in loadedLists after the
    /// first load, so edits through any method reach the same instance. T needs a public
    /// constructor taking one string, because new lists are made with
    /// Activator.CreateInstance(typeof(T), key).
    /// </summary>
    public class GestureListHandler<T> where T : GestureList
    {
        #region Variables

        public List<string> GestureCollections
        {
            get
            {
                if (gestureCollections == null)
                {
                    gestureCollections = LoadGestureListCollection();
                }
                return gestureCollections;
            }
        }
        /// <summary>
        /// Null until GestureCollections is first read, then filled from PlayerPrefs.
        /// </summary>
        protected List<string> gestureCollections;

        public bool ListExists(string name) => GestureCollections.Contains(name);

        protected Dictionary<string, T> loadedLists = new Dictionary<string, T>();

        #endregion Variables

        #region Gesture collection list

        /// <summary>
        /// The default applies only through the protected parameterless constructor.
        /// </summary>
        public string gestureListCollectionKey { get; private set; } = "collection";

        protected GestureListHandler() { }

        public GestureListHandler(string collectionKey)
        {
            gestureListCollectionKey = collectionKey;
        }

        /// <summary>
        /// Add a gesture to the given gesture list. If the name of the gesture list does not exist it will be created.
        /// </summary>
        /// <param name="gestureListKey"></param>
        /// <param name="gesture"></param>
        /// <param name="zoom"></param>
        public void AddGestureToList(string gestureListKey, Gesture gesture, bool zoom)
        {
            T list = default;
            if (loadedLists.ContainsKey(gestureListKey))
            {
                list = loadedLists[gestureListKey];
            }

            if (list == null)
            {
                if (ListExists(gestureListKey))
                {
                    list = LoadListFromPlayerPrefs(gestureListKey);
                }
                else
                {
                    list = AddNewGestureList(gestureListKey);
                }
            }
            // There is no duplicate check. Adding the same id with the same zoom twice stores two
            // entries.
            list.gestureIDs.Add(new Pair<string, bool>(gesture.GestureData.id, zoom));

            // Only the list itself is written here. A newly created name was already saved to the
            // collection by AddNewGestureList.
            SaveGestureList(gestureListKey, SerializeGestureList(list));
        }

        /// <summary>
        /// Removes the given gesture from the given gesture list. Nothing happens if the gesture list, the gesture with that zoom value does not exist
        /// </summary>
        /// <param name="gestureListKey"></param>
        /// <param name="gesture"></param>
        /// <param name="zoom"></param>
        public void RemoveGestureFromList(string gestureListKey, Gesture gesture, bool zoom)
        {
            T list = default;
            if (loadedLists.ContainsKey(gestureListKey))
            {
                list = loadedLists[gestureListKey];
            }

            if (list == null)
            {
                // For a name that was never saved, this returns an empty list and caches it, but
                // does not add the name to the collection.
                list = LoadListFromPlayerPrefs(gestureListKey);
            }
            if (list == null)
            {
                return;
            }

            if (!loadedLists.ContainsKey(gestureListKey))
            {
                loadedLists.Add(gestureListKey, list);
            }

            // Matches on both id and zoom. Nothing is saved when no such entry exists.
            if (list.ContainsID(gesture.GestureData.id, zoom))
            {
                list.Remove(gesture.GestureData.id, zoom);
                SaveGestureList(gestureListKey, SerializeGestureList(list));
            }
        }

        /// <summary>
        /// Load the gesture list with the given name
        /// </summary>
        /// <param name="gestureListKey"></param>
        /// <returns></returns>
        protected T LoadListFromPlayerPrefs(string gestureListKey)
        {
            if (!loadedLists.ContainsKey(gestureListKey))
            {
                // When nothing usable is stored, deserialization yields null and a new list named
                // after the key is created. It is cached but not written back.
                T list = JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(gestureListKey));
                if (list == null)
                {
                    list = (T)System.Activator.CreateInstance(typeof(T), gestureListKey);
                }
                loadedLists.Add(gestureListKey, list);
            }
            return loadedLists[gestureListKey];
        }

        /// <summary>
        /// Get a gesture list with the given key. If key does not exist new gesture list will be created.
        /// </summary>
        /// <param name="gestureListKey"></param>
        /// <returns></returns>
        public T GetGestureList(string gestureListKey)
        {
            if (loadedLists.ContainsKey(gestureListKey))
            {
                return loadedLists[gestureListKey];
            }

            // Unlike LoadListFromPlayerPrefs, a newly created list is saved at once, and its name is
            // registered like one made by AddNewGestureList.
            T list = JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(gestureListKey));
            if (list == null)
            {
                list = AddNewGestureList(gestureListKey);
                string gestureListJson = SerializeGestureList(list);
                SaveGestureList(gestureListKey, gestureListJson);
            }

            if (!loadedLists.ContainsKey(gestureListKey))
            {
                loadedLists.Add(gestureListKey, list);
            }
            return list;
        }

        /// <summary>
        /// Get the gesture list collection with all names of available gesture lists
        /// </summary>
        /// <returns></returns>
        List<string> LoadGestureListCollection()
        {
            // When no collection is stored yet, an empty name list is returned.
            StringListData collection = JsonConvert.DeserializeObject<StringListData>(PlayerPrefs.GetString(gestureListCollectionKey));

            if (collection != null)
            {
                return collection.Strings;
            }
            return new List<string>();
        }

        /// <summary>
        /// Add a new gesture list and save it directly
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public T AddNewGestureList(string key)
        {
            // The collection is saved immediately, but the new list's own entry is written only on
            // the next SaveGestureList for this key.
            if (!GestureCollections.Contains(key))
            {
                GestureCollections.Add(key);
                SaveGestureListCollection();
            }

            if (!loadedLists.ContainsKey(key))
            {
                loadedLists.Add(key, (T)System.Activator.CreateInstance(typeof(T), key));
            }
            return loadedLists[key];
        }

        /// <summary>
        /// Remove a gesture list with the given name
        /// </summary>
        /// <param name="gestureListKey"></param>
        public void RemoveList(string gestureListKey)
        {
            if (GestureCollections.Contains(gestureListKey))
            {
                GestureCollections.Remove(gestureListKey);
            }

            if (loadedLists.ContainsKey(gestureListKey))
            {
                loadedLists.Remove(gestureListKey);
            }
            // The list's own entry is deleted as well. The collection is rewritten even when the
            // name was unknown.
            PlayerPrefs.DeleteKey(gestureListKey);
            SaveGestureListCollection();
        }

        /// <summary>
        /// Save the whole gesture list collection
        /// </summary>
        void SaveGestureListCollection()
        {
            string json = SerializeGestureListCollection(GestureCollections);
            PlayerPrefs.SetString(gestureListCollectionKey, json);
        }

        /// <summary>
        /// Serialize gesture list collection
        /// </summary>
        /// <param name="gestureListCollection"></param>
        /// <returns></returns>
        string SerializeGestureListCollection(List<string> gestureCollections)
        {
            // Wrapped in StringListData so the stored JSON has the shape LoadGestureListCollection
            // reads back.
            return JsonConvert.SerializeObject(new StringListData
            {
                Strings = gestureCollections
            });
        }
        #endregion Gesture collection list

        #region GestureListWrapper

        /// <summary>
        /// Serialize a gesture list
        /// </summary>
        /// <param name="gestureList"></param>
        /// <returns></returns>
        protected string SerializeGestureList(T gestureList)
        {
            return JsonConvert.SerializeObject(gestureList);
        }

        /// <summary>
        /// Deserialize a gesture list
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        protected T DeserizalizeGestureList(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Save a Gesture list with the given key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="gestureListJson"></param>
        protected void SaveGestureList(string key, string gestureListJson)
        {
            PlayerPrefs.SetString(key, gestureListJson);
        }
        #endregion GestureListWrapper
    }

    /// <summary>
    /// Same storage scheme as gesture lists. The stored lists also carry a layout type, an
    /// orientation and a title.
    /// </summary>
    public class PrintLayoutListHandler : GestureListHandler<PrintLayoutList>
    {
        public PrintLayoutListHandler(string collectionKey) : base(collectionKey)
        {
        }

        public void SetPrintLayout(string listKey, PDFLayout.Type? type, PDFLayout.Orientation orientation)
        {
            PrintLayoutList list = null;
            if (loadedLists.ContainsKey(listKey))
            {
                list = loadedLists[listKey];
            }

            if (list == null)
            {
                if (ListExists(listKey))
                {
                    list = LoadListFromPlayerPrefs(listKey);
                }
                else
                {
                    list = AddNewGestureList(listKey);
                }
            }

            // These checks only warn. The passed values always replace the stored ones, and a null
            // type clears the layout type.
            if (list.layoutType != null)
            {
                Debug.LogWarning("PrintLayoutListHandler(): Warning: overwriting layout type of existant gesture list");
            }
            list.layoutType = type;

            if (list.layoutOrientation != null)
            {
                Debug.LogWarning("PrintLayoutListHandler(): Warning: overwriting layout orientation of existant gesture list");
            }
            list.layoutOrientation = orientation;

            SaveGestureList(listKey, SerializeGestureList(list));
        }

        public void SetTitle(string listKey, string title)
        {
            PrintLayoutList list = null;
            if (loadedLists.ContainsKey(listKey))
            {
                list = loadedLists[listKey];
            }

            if (list == null)
            {
                if (ListExists(listKey))
                {
                    list = LoadListFromPlayerPrefs(listKey);
                }
                else
                {
                    list = AddNewGestureList(listKey);
                }
            }
            list.Title = title;

            SaveGestureList(listKey, SerializeGestureList(list));
        }
    }
}
