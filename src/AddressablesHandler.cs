/*
 * Loads Unity Addressables assets by key, caches each result and merges concurrent requests for
 * the same key into one load. LoadAsset answers from the cache at once. It refuses keys missing
 * from the primary-key list of the scene's AddressablesRemoteLoader. Otherwise it queues the
 * caller's callback, and only the first request for a key starts a coroutine. That coroutine waits
 * for the load, caches the result even when it is null, invokes every queued callback, then drops
 * the queue and in-flight entries. UnloadAsset releases the cached asset and cancels any pending
 * load together with its callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TenEyes;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PRIBEVIA
{
    public class AddressablesHandler : MonoBehaviour
    {
        public void LoadAsset<T>(string id, Action<T> onAssetLoaded) where T : UnityEngine.Object
        {
            // Cache hit: the callback runs synchronously. A key whose load produced null stays
            // cached, so later callers also get null without a new load.
            if(loadedAddressables.ContainsKey(id))
            {
                onAssetLoaded?.Invoke((T)loadedAddressables[id]);
                return;
            }

            // AssetExists ignores T and only checks the id against the primary-key list.
            var exists = AssetExists<T>(id);
            
            if (!exists)
            {
                Debug.LogWarning("Addressable with id " + id + " does not exist");
                onAssetLoaded?.Invoke(null);
                return;
            }

            // A load for this id is already running, so this caller joins its callback list and no
            // second coroutine is started.
            if (currentLoadings.ContainsKey(id))
            {
                // already loading this addressable, just queue callback and return
                if (!loadCallbackQueue.ContainsKey(id))
                {
                    loadCallbackQueue.Add(id, new List<Action<UnityEngine.Object>>());
                }
                loadCallbackQueue[id].Add(convertAction(onAssetLoaded));
                return;
            }

            if (!loadCallbackQueue.ContainsKey(id))
            {
                loadCallbackQueue.Add(id, new List<Action<UnityEngine.Object>>());
            }
            loadCallbackQueue[id].Add(convertAction(onAssetLoaded));
            // The Coroutine is stored so UnloadAsset can stop it; its presence in currentLoadings
            // is what makes later callers queue instead of loading again.
            currentLoadings.Add(id, StartCoroutine(LoadAddressableAssetCor<T>(id)));
        }

        private IEnumerator LoadAddressableAssetCor<T>(string id) where T : UnityEngine.Object
        {
            var handle = Addressables.LoadAssetAsync<T>(id);
            while (!handle.IsDone)
            {
                yield return null;
            }
            if (handle.Result == null && CoreData.Instance.LogLoadingErrors)
            {
                Debug.LogError("AddressablesHandler.LoadAsset(): Cannot load asset with id " +id + ", return and cache null");
            }
            // The result is cached before callbacks run, so a callback that calls LoadAsset for
            // the same id hits the cache.
            loadedAddressables.Add(id, handle.Result);

            foreach(var cb in loadCallbackQueue[id])
            {
                cb?.Invoke(handle.Result);
            }
            
            // Clearing both entries ends the in-flight state; the next LoadAsset for this id is
            // served from loadedAddressables.
            loadCallbackQueue.Remove(id);
            currentLoadings.Remove(id);
        }

        List<string> _availableAddressableKeys;
        /// <summary>
        /// The key list is re-fetched while it is null or empty, so an empty list read before the
        /// loader finished initializing is retried on the next access.
        /// </summary>
        private List<string> availableAddressableKeys
        {
            get
            {
                if(_availableAddressableKeys == null || _availableAddressableKeys.Count == 0)
                {
                    _availableAddressableKeys = FindObjectOfType<AddressablesRemoteLoader>().AllPrimaryKeys;
                }
                return _availableAddressableKeys;
            }
        }
        public bool AssetExists<T>(string id) where T : UnityEngine.Object
        {
            return availableAddressableKeys.Contains(id);
        }

        public void UnloadAsset(string id)
        {
            if (loadedAddressables.ContainsKey(id))
            {
                Addressables.Release<object>(loadedAddressables[id]);
                loadedAddressables.Remove(id);
            }
            if (currentLoadings.ContainsKey(id))
            {
                if (currentLoadings[id] != null)
                {
                    StopCoroutine(currentLoadings[id]);
                }
                currentLoadings.Remove(id);
            }
            // Queued callbacks of a cancelled load are discarded without being invoked.
            if (loadCallbackQueue.ContainsKey(id))
            {
                loadCallbackQueue.Remove(id);
            }
        }

        /// <summary>
        /// Wraps a typed callback so it can sit in the untyped queue; a null callback stays null,
        /// which the ?.Invoke in the coroutine then skips.
        /// </summary>
        private Action<object> convertAction<T>(Action<T> myActionT)
        {
            if (myActionT == null) return null;
            else return new Action<object>(o => { myActionT((T)o); });
        }

        Dictionary<string, UnityEngine.Object> loadedAddressables = new Dictionary<string, UnityEngine.Object>();
        Dictionary<string, Coroutine> currentLoadings = new Dictionary<string, Coroutine>();
        Dictionary<string, List<Action<UnityEngine.Object>>> loadCallbackQueue = new Dictionary<string, List<Action<UnityEngine.Object>>>();
    }
}
