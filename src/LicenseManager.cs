/*
 * Keeps the app's license state: a LicenseData held in memory, mirrored to PlayerPrefs as JSON
 * together with a local re-check date, and refreshed through claim and check requests posted as
 * JSON. Awake restores the stored license and, once its re-check date has passed, marks it as
 * needing verification and starts a check. Claim and check each run as a coroutine through
 * SendRequest, which enforces a timeout, maps the HTTP status onto ResponseCodeEnum and hands the
 * parsed response to a handler that updates License and calls the caller's callback.
 * HasValidLicense is what other code reads to gate features.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace PRIBEVIA
{
    [System.Serializable]
    public class LicenseData
    {
        /// <summary>
        /// Cache for the parsed end date; filled on the first read of LicenseEndDate and not reset
        /// if LicenseEndDateString changes later.
        /// </summary>
        [JsonIgnoreAttribute] private DateTime? licenseEndDate = null;
        /// <summary>
        /// Excluded from JSON, so a license read back from PlayerPrefs always starts with this
        /// false; Awake sets it again when the stored re-check date has passed.
        /// </summary>
        [JsonIgnoreAttribute] public bool NeedsVerification = false;

        public string LicenseKey { get; set; }
        public string LicenseEndDateString { get; set; }
        [JsonIgnoreAttribute] public DateTime LicenseEndDate {
            get
            {
                if (!licenseEndDate.HasValue)
                {
                    // A null or empty string gives DateTime.MinValue, which makes IsValid false;
                    // any other value must match the exact pattern or ParseExact throws a
                    // FormatException.
                    licenseEndDate = string.IsNullOrEmpty(LicenseEndDateString) ? DateTime.MinValue : DateTime.ParseExact(LicenseEndDateString, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }

                return licenseEndDate.Value;
            }
        }

        public bool IsValid
        {
            get
            {
                // Example: an end date one day ahead is valid while NeedsVerification is false,
                // and the same date is invalid while a verification is pending. The comparison
                // uses local time.
                return LicenseEndDate >= DateTime.Now && !NeedsVerification;
            }
        }
        public LicenseData(string licenseKey, string endDateString)
        {
            this.LicenseKey = licenseKey;
            LicenseEndDateString = endDateString;
        }
    }

    public class LicenseManager : MonoBehaviour
    {
        /// <summary>
        /// In seconds; used both as the UnityWebRequest timeout and as the limit of the
        /// frame-counted wait in SendRequest.
        /// </summary>
        private readonly int Timeout = 10;
        private const string CLAIM_URL = "https://licensing.example/api/claim";
        private const string CHECK_URL = "https://licensing.example/api/check";

        // number of days after which we expect an internet connection and try to get valid license
        // data to verify its validity or claim a new license. Right before we would try to 
        // fetch licenes data from our server before we would allow the usage of MetaCom SignLanguage
        // features
        private const int LOCAL_LICENSE_STORAGE_DURATION_DAYS = 30; 
        /// <summary>
        /// Key under which WritePlayerPrefsLicense stores the JSON that CheckLocalLicense reads and
        /// ResetLicense deletes.
        /// </summary>
        private const string PLAYERPREFS_KEY = "LICENSE_PREFS";
        /// <summary>
        /// One handle per request kind, so a new request stops an older one of the same kind, while
        /// a claim and a check can run side by side.
        /// </summary>
        private Coroutine  claimLicenseCoroutine;
        private Coroutine checkLicenseCoroutine;
        public LicenseData License { get; set; } = null;
        /// <summary>
        /// Raised only after a successful claim, not after a successful check.
        /// </summary>
        public event Action OnLicenseActivated;
        public bool HasValidLicense
            {
            get
            {
                // False when no license is loaded, its end date has passed, or a restored license
                // still awaits verification.
                return License != null && License.IsValid;
            }
        }

        private void Awake()
        {
            PlayerPrefsLicenseData stored = CheckLocalLicense();
            if (stored == null)
            {
                return;
            }

            License = stored.licenseData;
            // expiryDateString is the local re-check date written by WritePlayerPrefsLicense, not
            // the license end date; once it has passed, HasValidLicense stays false until a check
            // succeeds.
            if (DateTime.Parse(stored.expiryDateString) < DateTime.Now)
            {
                Debug.Log($"LicenseManager.Awake(): stored license needs verification since {stored.expiryDateString}");
                License.NeedsVerification = true;
                // No callback is passed; a successful check replaces License, clearing the flag,
                // and rewrites PlayerPrefs, while a failed one leaves the flagged license in
                // place.
                CheckLicenseAsync(License.LicenseKey, null);
            }
        }



        public void ClaimLicenseAsync(string licenseKey, Action<ResponseCodeEnum, LicenseData> onLicenseClaimed)
        {
            if (claimLicenseCoroutine != null)
            {
                StopCoroutine(claimLicenseCoroutine);
                Debug.LogWarning($"LicenseManager.ClaimLicenseAsync(): there was a claim license request running, stop it to send a new one");
            }

            // The request pairs the key with this device's unique identifier.
            LicenseRequest request = new LicenseRequest(licenseKey, SystemInfo.deviceUniqueIdentifier);

            Debug.Log($"LicenseManager.ClaimLicenseAsync(): Claim license for device: {request.deviceUuid}");
            claimLicenseCoroutine = StartCoroutine(SendRequest(CLAIM_URL, request, OnClaimLicenseRequestFinished, onLicenseClaimed));
        }

        private void OnClaimLicenseRequestFinished(LicenseResponse result, string licenseKey, Action<ResponseCodeEnum, LicenseData> onLicenseClaimed)
        {
            // A null result means the request failed without a parsed status; the current license
            // is dropped and GenericError is reported.
            if (result == null)
            {
                Debug.LogError($"Fatal error, License claim error, errornous data");
                License = null;
                onLicenseClaimed?.Invoke(ResponseCodeEnum.GenericError, null);
                return;
            }

            // Only on success is License replaced and the activation event raised; a claimed
            // license is not written to PlayerPrefs here.
            if (result.responseCode == ResponseCodeEnum.Success)
            {
                License = new LicenseData(licenseKey, result.expireDate);
                OnLicenseActivated?.Invoke();
                Debug.Log($"Claimed license: {License.LicenseEndDateString}");
            }

            // For failed claims the callback still receives the current License, which may be an
            // earlier license or null.
            onLicenseClaimed?.Invoke(result.responseCode, License);
        }

        public void CheckLicenseAsync(string licenseKey, Action<ResponseCodeEnum, LicenseData> onLicenseChecked)
        {
            if (checkLicenseCoroutine != null)
            {
                StopCoroutine(checkLicenseCoroutine);
                Debug.LogWarning($"LicenseManager.CheckLicenseAsync(): there was a check license request running, stop it to send a new one");
            }

            LicenseRequest request = new LicenseRequest(licenseKey, SystemInfo.deviceUniqueIdentifier);

            Debug.Log($"LicenseManager.CheckLicenseAsync(): Check license for device: {request.deviceUuid}");

            checkLicenseCoroutine = StartCoroutine(SendRequest(CHECK_URL, request, OnCheckLicenseCheckRequestFinished, onLicenseChecked));
        }

        private void OnCheckLicenseCheckRequestFinished(LicenseResponse result, string licenseKey, Action<ResponseCodeEnum, LicenseData> onLicenseChecked)
        {
            // Unlike a failed claim, a failed check leaves License untouched.
            if (result == null)
            {
                Debug.LogError($"Fatal error, License check error, errornous data");
                onLicenseChecked?.Invoke(ResponseCodeEnum.GenericError, null);
                return;
            }

            if (result.responseCode != ResponseCodeEnum.Success)
            {
                onLicenseChecked?.Invoke(result.responseCode, null);
                return;
            }


            // A successful check replaces License with a new object, so any NeedsVerification flag
            // on the previous one is gone.
            License = new LicenseData(licenseKey, result.expireDate);

            // An expired end date is reported as Expired, but License is still replaced, which
            // leaves HasValidLicense false, and nothing is persisted.
            if (License.LicenseEndDate < DateTime.Now)
            {
                Debug.LogWarning($"License check was successfull, but license is expired!");
                onLicenseChecked?.Invoke(ResponseCodeEnum.Expired, License);
            }
            else
            {
                Debug.Log($"License check successfully, end date is: {License.LicenseEndDate}, store to player prefs");
                // Only unexpired checked licenses are persisted, which moves the local re-check
                // date forward.
                WritePlayerPrefsLicense(License);
                onLicenseChecked?.Invoke(ResponseCodeEnum.Success, License);
            }
        }

        public void ResetLicense()
        {
            // Clears both memory and storage, so the next Awake finds nothing to restore.
            License = null;
            if (PlayerPrefs.HasKey(PLAYERPREFS_KEY))
            {
                PlayerPrefs.DeleteKey(PLAYERPREFS_KEY);
            }

            Debug.Log("License resetted!");
        }

        private IEnumerator SendRequest(string url, LicenseRequest requestData, Action<LicenseResponse, string, Action<ResponseCodeEnum, LicenseData>> onFinished, Action < ResponseCodeEnum, LicenseData> callerCallback)
        {
            // JsonUtility serializes the public fields, so the body carries licenseKey and
            // deviceUuid.
            string jsonRequestBody = JsonUtility.ToJson(requestData);

            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonRequestBody);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                // If this built-in timeout ends the request before the loop below does, the
                // request finishes as an error and reaches the handler as GenericError rather than
                // Timeout.
                request.timeout = Timeout;

                UnityWebRequestAsyncOperation requestOperation = request.SendWebRequest();

                // Manually track elapsed time
                float elapsed = 0f;
                bool timedOut = false;

                // Polls once per frame; elapsed adds up Time.deltaTime, so the limit is measured
                // in scaled frame time, not wall-clock time.
                while (!requestOperation.isDone)
                {
                    if (elapsed >= Timeout)
                    {
                        timedOut = true;
                        request.Abort(); // Cancel the request
                        break;
                    }
                    elapsed += Time.deltaTime;
                    yield return null; // Wait for the next frame
                }
                

                // Handle timeout
                if (timedOut)
                {
                    Debug.LogError("Request timout!");
                    LicenseResponse result = new LicenseResponse();
                    result.responseCode = ResponseCodeEnum.Timeout;
                    // A timeout goes through the same handler with a new response holding only the
                    // code, so its expireDate is null.
                    onFinished?.Invoke(result, requestData.licenseKey, callerCallback);
                    yield break; // Stop execution
                }

                LicenseResponse response = null;
                // 400 and 404 bodies are parsed too, so their server details reach the handler;
                // any other failure leaves response null, which the handlers treat as
                // GenericError.
                if (request.result == UnityWebRequest.Result.Success
                    || request.responseCode == (long)HttpStatusCode.BadRequest
                    || request.responseCode == (long)HttpStatusCode.NotFound)
                {
                    response = JsonUtility.FromJson<LicenseResponse>(request.downloadHandler.text);
                    // The numeric HTTP status becomes the response code when ResponseCodeEnum
                    // defines that number, otherwise GenericError; any code read from the body is
                    // overwritten.
                    if (Enum.IsDefined(typeof(ResponseCodeEnum), (int)request.responseCode))
                    {
                        response.responseCode = (ResponseCodeEnum)(request.responseCode);
                    }
                    else
                    {
                        response.responseCode = ResponseCodeEnum.GenericError;
                    }
                }

                // The handler runs inside the using block, so the request is disposed only after
                // the handler returns.
                onFinished?.Invoke(response, requestData.licenseKey, callerCallback);
            }
        }

        /// <summary>
        /// Checks if a license is stored in player prefs, intended to continue usage of an already activated license without requiring an internet connection.
        /// If stored license data is found, it will be returned, otherwise it will return null
        /// To validate its authenticity, a connection to our server needs periodically as well, the periode should not exceed a month.
        /// </summary>
        /// <returns></returns>
        public PlayerPrefsLicenseData CheckLocalLicense()
        {
            // Returns null when nothing is stored; otherwise the JSON is deserialized with
            // Newtonsoft, the same library WritePlayerPrefsLicense uses to write it.
            if (!PlayerPrefs.HasKey(PLAYERPREFS_KEY))
            {
                return null;
            }

            PlayerPrefsLicenseData data = JsonConvert.DeserializeObject<PlayerPrefsLicenseData>(PlayerPrefs.GetString(PLAYERPREFS_KEY));

            return data;

        }

        public void WritePlayerPrefsLicense(LicenseData license)
        {
            // Example: a license ending in 10 days gets that end date as its re-check date; one
            // ending in 90 days gets now plus 30 days.
            DateTime expirationDay = DateTime.Now.AddDays(LOCAL_LICENSE_STORAGE_DURATION_DAYS);

            // if the license will expire sooner than we allow to locally store it (IE it would be expired at the end of next day), we store the license validation date only until it expires.
            if (expirationDay > license.LicenseEndDate)
            {
                expirationDay = license.LicenseEndDate;
            }

            // The date is stored with DateTime.ToString() in the current culture and read back in
            // Awake with DateTime.Parse.
            PlayerPrefsLicenseData data = new PlayerPrefsLicenseData(license, expirationDay.ToString());

            string jsonString = JsonConvert.SerializeObject(data);

            PlayerPrefs.SetString(PLAYERPREFS_KEY, jsonString);
            Debug.Log($"Wrote license, next check on: {data.expiryDateString}");
        }

        /// <summary>
        /// Shape of the PlayerPrefs JSON: the license itself plus the date after which Awake
        /// demands re-verification.
        /// </summary>
        public class PlayerPrefsLicenseData
        {
            public LicenseData licenseData;
            public string expiryDateString;

            public PlayerPrefsLicenseData(LicenseData data, string epirationString)
            {
                this.licenseData = data;
                this.expiryDateString = epirationString;
            }
        }
    }

    [Serializable]
    public class LicenseRequest
    {
        /// <summary>
        /// Public fields so JsonUtility includes them in the request body.
        /// </summary>
        public string licenseKey;
        public string deviceUuid;

        public LicenseRequest(string licenseKey, string deviceUuid)
        {
            this.licenseKey = licenseKey;
            this.deviceUuid = deviceUuid;
        }
    }

    [Serializable]
    public class LicenseResponse
    {
        /// <summary>
        /// Filled by JsonUtility from the response body; this string is later passed to
        /// LicenseData, which parses it with the yyyy-MM-dd HH:mm:ss pattern.
        /// </summary>
        public string expireDate;
        public bool success;
        public string message;
        public string nextClaimDate;
        /// <summary>
        /// Set by SendRequest from the HTTP status rather than read from the body.
        /// </summary>
        [JsonIgnoreAttribute] public ResponseCodeEnum responseCode;

        /// <summary>
        /// True for any non-empty nextClaimDate; the value itself is not parsed here.
        /// </summary>
        public bool HasNextClaimDate { get { return !string.IsNullOrEmpty(nextClaimDate); } }

        public LicenseResponse()
        {
        }

    }
}
