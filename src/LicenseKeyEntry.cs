using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Entry of a licence key; the licence server decides whether it is activated.
    /// </summary>
    public class LicenseKeyEntry : MonoBehaviour
    {
        [SerializeField] private TMP_InputField keyInput;
        [SerializeField] private TMP_Text statusText;

        public void OnActivatePressed()
        {
            string key = keyInput.text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                statusText.text = "Bitte einen Lizenzschlüssel eingeben";
                return;
            }

            statusText.text = "Lizenz wird aktiviert";
            CoreData.Instance.LicenseManager.ClaimLicenseAsync(key, OnLicenseClaimed);
        }

        private void OnLicenseClaimed(ResponseCodeEnum code, LicenseData license)
        {
            if (code == ResponseCodeEnum.Success)
            {
                statusText.text = "Lizenz aktiviert";
            }
            else
            {
                Debug.LogWarning("LicenseKeyEntry.OnLicenseClaimed(): licence not activated: " + code);
                statusText.text = "Lizenz konnte nicht aktiviert werden (" + code + ")";
            }
        }
    }
}
