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
        [SerializeField] private ToastMessage toastMessage;

        public void OnActivatePressed()
        {
            CoreData.Instance.LicenseManager.ClaimLicenseAsync(keyInput.text, OnLicenseClaimed);
        }

        private void OnLicenseClaimed(ResponseCodeEnum code, LicenseData license)
        {
            if (code == ResponseCodeEnum.Success)
            {
                CoreData.Instance.LicenseManager.WritePlayerPrefsLicense(license);
                toastMessage.ShowMessage("Lizenz aktiviert, gültig bis " + license.LicenseEndDate.ToString("dd.MM.yyyy"));
            }
            else
            {
                Debug.LogWarning("LicenseKeyEntry.OnLicenseClaimed(): licence not activated: " + code);
                toastMessage.ShowMessage("Lizenz konnte nicht aktiviert werden (" + code + ")");
            }
        }
    }
}
