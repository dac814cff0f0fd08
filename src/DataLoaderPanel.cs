using System.Collections;
using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Panel on the start screen that loads the gesture database and the Addressables content. It
    /// hides itself once everything is loaded; after a failure it stays with the message, and
    /// DataLoaded stays false so that the next visit of the start screen tries again.
    /// </summary>
    public class DataLoaderPanel : MonoBehaviour
    {
        [SerializeField] private AddressablesRemoteLoader remoteLoader;
        [SerializeField] private TMP_Text progressText;
        [SerializeField] private TMP_Text messageText;

        private bool loading;
        private int shownPercent;

        public bool DataLoaded { get; private set; }

        public void LoadData()
        {
            if (loading)
            {
                Debug.LogWarning("DataLoaderPanel.LoadData(): already loading, do nothing!");
                return;
            }
            loading = true;

            gameObject.SetActive(true);
            messageText.text = "";
            ShowProgress(0f);

            // Creating the containers starts the database load.
            _ = CoreData.Instance.GestureContainer;
            _ = CoreData.Instance.CategoryContainer;

            StartCoroutine(LoadContent());
        }

        /// <summary>
        /// Leaving the start screen stops the coroutines here, so a later LoadData starts over;
        /// the remote loader goes on with a download already running and reports to that call.
        /// </summary>
        private void OnDisable()
        {
            remoteLoader.OnDownloadProgress -= ShowProgress;
            remoteLoader.OnFinishedLoading -= OnFinishedLoading;
            loading = false;
        }

        private IEnumerator LoadContent()
        {
            while (!remoteLoader.Initialized)
            {
                yield return null;
            }

            remoteLoader.OnDownloadProgress += ShowProgress;
            remoteLoader.OnFinishedLoading += OnFinishedLoading;
            remoteLoader.InitializeAddressablesCache();
        }

        /// <summary>
        /// Each step of ten percent is logged as well.
        /// </summary>
        private void ShowProgress(float progress)
        {
            int percent = (int)(Mathf.Clamp01(progress) * 100f);
            string text = "Lade Inhalte… " + percent + " %";
            if (percent / 10 != shownPercent / 10)
            {
                Debug.Log("DataLoaderPanel.ShowProgress(): " + text);
            }
            shownPercent = percent;
            progressText.text = text;
        }

        private void OnFinishedLoading(bool success, string message)
        {
            remoteLoader.OnDownloadProgress -= ShowProgress;
            remoteLoader.OnFinishedLoading -= OnFinishedLoading;

            if (success)
            {
                StartCoroutine(FinishWhenContainersReady());
            }
            else
            {
                Debug.LogWarning("DataLoaderPanel.OnFinishedLoading(): content not loaded: " + message);
                progressText.text = "";
                messageText.text = "Keine Verbindung zum Server. " + message;
                loading = false;
            }
        }

        private IEnumerator FinishWhenContainersReady()
        {
            while (!CoreData.Instance.GestureContainer.Initialized || !CoreData.Instance.CategoryContainer.Initialized)
            {
                yield return null;
            }

            DataLoaded = true;
            loading = false;
            gameObject.SetActive(false);
        }
    }
}
