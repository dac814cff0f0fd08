/*
 * Initializes Addressables when the component awakes, collecting every locator key and every
 * distinct primary key of their locations; Initialized becomes true only on success. After that,
 * InitializeAddressablesCache runs one coroutine at a time. It reads the download size of the
 * "preload" label and, when that size is nonzero, checks the remote server with a HEAD request. It
 * then downloads dependencies key by key and reports progress through OnDownloadProgress.
 * OnFinishedLoading carries a success flag and a message, and its ResetCoroutine handler clears
 * the running-coroutine reference so a new run can start. Finally the size handle is released,
 * along with every cached operation whose result is not a UnityEngine.Object, found by reflection
 * over the resource manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace PRIBEVIA
{
    public class AddressablesRemoteLoader : MonoBehaviour
    {
        /// <summary>
        /// Filled in OnAddressablesInitialized; AddressablesHandler checks asset existence against
        /// it, and the download and ClearCache iterate it.
        /// </summary>
        public List<string> AllPrimaryKeys { get; private set; } = new List<string>();

        [SerializeField]
        private bool debugDeleteDataCache;

        public static string PreloadLabel => "preload"; 

        /// <summary>
        /// Arguments are success and message; on success the message is empty when nothing needed
        /// downloading, or the count of failed keys as text.
        /// </summary>
        public event Action<bool, string> OnFinishedLoading;
        /// <summary>
        /// Fraction of the preload-label download size reached so far.
        /// </summary>
        public event Action<float> OnDownloadProgress;
        public event Action OnCacheCleared;

        public bool Initialized => initialized;

        private bool initialized;

        private List<string> allKeys = new List<string>();

        /// <summary>
        /// Size of the preload label in megabytes, set only when it is nonzero.
        /// </summary>
        public float TotalMBToDownload { get; private set; }

        private UnityEngine.Coroutine initializationCoroutine;

        private void Awake()
        {
            Addressables.InitializeAsync().Completed += OnAddressablesInitialized;
        }

        /// <summary>
        /// Requires Initialized; a second call while a run is in progress is ignored with a
        /// warning.
        /// </summary>
        public void InitializeAddressablesCache()
        {
            if (!initialized)
            {
                Debug.LogWarning("Addressables not yet initialized, try again when initialized");
                return;
            }

            if(initializationCoroutine != null)
            {
                Debug.LogWarning("Currently initializing the cache, don't restart!");
                return;
            }

            // Removing before adding keeps ResetCoroutine subscribed exactly once across repeated
            // calls.
            OnFinishedLoading -= ResetCoroutine;
            OnFinishedLoading += ResetCoroutine;
            initializationCoroutine = StartCoroutine(InitializeCacheAsync());
            return;
        }

        /// <summary>
        /// Runs as an OnFinishedLoading handler, which the coroutine itself raises. Nulling the
        /// reference is what lets InitializeAddressablesCache start another run.
        /// </summary>
        private void ResetCoroutine(bool arg1, string arg2)
        {
            if (initializationCoroutine != null)
            {
                StopCoroutine(initializationCoroutine);
            }
            initializationCoroutine = null;
        }

        private void OnAddressablesInitialized(AsyncOperationHandle<IResourceLocator> obj)
        {
            if (obj.Status == AsyncOperationStatus.Succeeded)
            {
                Debug.Log("Addressables initialized");

                foreach (IResourceLocator resourceLocator in Addressables.ResourceLocators)
                {
                    // allKeys receives the string form of every key of every locator, duplicates
                    // included.
                    allKeys.AddRange(resourceLocator.Keys.ToList().ConvertAll((key) => 
                    {
                        return key.ToString();
                    }));
                }

                // Second pass: each key is resolved to its locations, and each location's primary
                // key is added once. Two labels that point to the same asset therefore contribute
                // one entry.
                foreach(IResourceLocator resourceLocator in Addressables.ResourceLocators)
                {
                    foreach(object key in resourceLocator.Keys)
                    {
                        if(resourceLocator.Locate(key, typeof(object), out var locations))
                        {
                            foreach(IResourceLocation location in locations)
                            {
                                if(!AllPrimaryKeys.Contains(location.PrimaryKey))
                                {
                                    AllPrimaryKeys.Add(location.PrimaryKey);
                                }
                            }
                        }
                    }
                }

                // On failure this stays false, so InitializeAddressablesCache keeps refusing to
                // run.
                initialized = true;
            }
            else
            {
                Debug.LogError("Failed to initialize Addressables.");
            }
        }

        private IEnumerator InitializeCacheAsync()
        {
            
            // The result is in bytes; zero means everything under the label is already cached.
            AsyncOperationHandle<long> getSizeHandle = Addressables.GetDownloadSizeAsync(PreloadLabel);

            while (!getSizeHandle.IsDone)
            {
                yield return null;
            }

            if (getSizeHandle.Status == AsyncOperationStatus.Succeeded)
            {
                if (getSizeHandle.Result == 0)
                {
                    Debug.Log("Addressables cached locally!");
                    OnFinishedLoading?.Invoke(true, "");
                }
                else
                {
                    // Bytes to megabytes, e.g. 5,242,880 / 1024 / 1024 = 5 MB.
                    TotalMBToDownload = getSizeHandle.Result / 1024f / 1024f;
                    Debug.Log("Addressables not cached, start Downloading " + TotalMBToDownload + " MB!");

                    bool connectionAvailable = false;
                    // CheckConnection reports through the callback; the captured flag is read
                    // after the nested coroutine finishes.
                    yield return CheckConnection(DatabaseHandler.RemoteDataPath, (res) =>
                    {
                        connectionAvailable = res;
                    });

                    // download
                    if (connectionAvailable)
                    {
                        List<string> missingKeys = new List<string>() ;
                        // Every primary key is checked, not only the preload label, while progress
                        // is measured against the preload-label total read above.
                        yield return DownloadAndCacheAdditionalData(AllPrimaryKeys, TotalMBToDownload, (mk) =>
                        {
                            missingKeys = mk;
                        });

                        // Up to five failed keys still count as success. For example, 3 failures
                        // give (true, "3") and 6 give (false, "Failed to download: 6
                        // addressables").
                        if(missingKeys.Count > 5)
                        {
                            Debug.LogError("Failed to download: "+ missingKeys.Count +" addressables");
                            OnFinishedLoading?.Invoke(false, "Failed to download: " + missingKeys.Count + " addressables");
                        }
                        else
                        {
                            OnFinishedLoading?.Invoke(true, missingKeys.Count.ToString());
                        }
                    }
                    else
                    {
                        Debug.LogError("Cannot connect to remote server");
                        OnFinishedLoading?.Invoke(false, "Cannot connect to remote server");
                    }
                }
            }
            else
            {
                Debug.LogError("Error getting download size for preload label, maybe no internet connection is available.");
                OnFinishedLoading?.Invoke(false, getSizeHandle.Status + ": Failed to get download size: ");
            }
            // Release resources
            Addressables.Release(getSizeHandle);

            // Runs after OnFinishedLoading in every branch.
            ReleaseAsyncOperationHandles(GetAllAsyncOperationHandles());
        }

        /// <summary>
        /// Keys whose size is zero are already cached and are skipped. Failed size lookups and
        /// failed downloads both go into the list handed to onFinished once at the end.
        /// </summary>
        private IEnumerator DownloadAndCacheAdditionalData(List<string> keys, float totalMBToDownload, Action<List<string>> onFinished)
        {
            List<string> missingKeys = new List<string>();
            
            float downloadedMB = 0;
            foreach(string key in keys)
            {
                AsyncOperationHandle<long> getSizeHandle = Addressables.GetDownloadSizeAsync(key);
                while (!getSizeHandle.IsDone)
                {
                    yield return null;
                }

                if (getSizeHandle.Status == AsyncOperationStatus.Succeeded)
                {
                    if(getSizeHandle.Result != 0)
                    { 
                        float toDownloadMB = getSizeHandle.Result / 1024f / 1024f;

                        // Auto-release is off, so the handle is released explicitly after its
                        // status has been read.
                        AsyncOperationHandle downloadHandle = Addressables.DownloadDependenciesAsync(key, false);
                        while (!downloadHandle.IsDone)
                        {
                            // Progress example: total 10 MB, 4 MB finished, current key of 2 MB at
                            // 50% gives (4 + 0.5 × 2) / 10 = 0.5.
                            OnDownloadProgress?.Invoke((downloadedMB + downloadHandle.PercentComplete * toDownloadMB) / totalMBToDownload);
                            yield return null;
                        }

                        if (downloadHandle.Status != AsyncOperationStatus.Succeeded)
                        {
                            Debug.LogError(downloadHandle.Status + ": Error on dowloading addressables.");
                            missingKeys.Add(key);
                        }

                        // A failed key's size is still counted, so progress keeps advancing past
                        // it.
                        downloadedMB += toDownloadMB;
                        Addressables.Release(downloadHandle);
                    }
                }
                else
                {
                    Debug.LogError("Error getting download size for: "+ key);
                    missingKeys.Add(key);
                }

                Addressables.Release(getSizeHandle);
            }
            onFinished?.Invoke(missingKeys);
        }

        public void ClearCache()
        {
            // The clear operation is only started; the log line follows immediately, not when it
            // completes.
            Addressables.ClearDependencyCacheAsync(AllPrimaryKeys);
            Debug.Log("Cache cleared");
        }

        /// <summary>
        /// Reads the resource manager's non-public operation cache by its field name and wraps each
        /// non-null entry in an AsyncOperationHandle through a non-public constructor.
        /// </summary>
        private static List<AsyncOperationHandle> GetAllAsyncOperationHandles()
        {
            List<AsyncOperationHandle> handles = new List<AsyncOperationHandle>();

            var assetOperationCacheField = Addressables.ResourceManager.GetType()
                .GetField("m_AssetOperationCache", BindingFlags.Instance | BindingFlags.NonPublic);

            var assetOperationCache = assetOperationCacheField.GetValue(Addressables.ResourceManager) as System.Collections.IDictionary;

            foreach (var keyValuePair in assetOperationCache.Values)
            {
                if (keyValuePair != null)
                {

                    var asyncOperationHandle = typeof(AsyncOperationHandle)
                        .InvokeMember("AsyncOperationHandle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                             BindingFlags.CreateInstance, null, null, new object[] { keyValuePair });

                    var specializedHandle = (AsyncOperationHandle)asyncOperationHandle;
                    handles.Add(specializedHandle);
                }

            }

            return handles;
        }

        private static void ReleaseAsyncOperationHandles(List<AsyncOperationHandle> handles)
        {
            foreach (AsyncOperationHandle handle in handles)
            {
                // Assets loaded through AddressablesHandler stay; it releases them in UnloadAsset.
                if (handle.Result is UnityEngine.Object)
                {
                    continue;
                }
                if (!handle.IsDone)
                {
                    Debug.LogWarning("AsyncOperationHandle not completed yet. Releasing anyway!");
                }
                // Release is repeated until the handle is invalid, dropping every reference count
                // the operation holds.
                while (handle.IsValid())
                {
                    Addressables.ResourceManager.Release(handle);
                }
            }
        }

        /// <summary>
        /// Sends a HEAD request with a 5-second timeout and always reports exactly one result. It
        /// succeeds on 200 without a protocol error, or on 403 with one. For example, 404 gives
        /// false and 403 gives true.
        /// </summary>
        private IEnumerator CheckConnection(string echoServer, Action<bool> syncResult)
        {
            bool success;
            using (UnityWebRequest request = UnityWebRequest.Head(echoServer))
            {
                request.timeout = 5;
                yield return request.SendWebRequest();

                success = (request.result != UnityWebRequest.Result.ConnectionError) &&
                    ((request.result == UnityWebRequest.Result.ProtocolError && request.responseCode == 403) ||
                    (request.result != UnityWebRequest.Result.ProtocolError && request.responseCode == 200));
            }

            // could also interpret ProtocolError as the server exists, otherwise a 403 can't be returned
            
            syncResult.Invoke(success);
        }
    }
}
