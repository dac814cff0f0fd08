using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
    public class InfoOverlay : MonoBehaviour
    {
        [SerializeField] private TMP_Text text;

        public void Show(string message)
        {
            gameObject.SetActive(true);
            text.text = message;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
