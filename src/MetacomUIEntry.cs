/*
 * Cell that shows only a gesture's metacom image together with its title. It uses a single
 * asynchronous load, and the button is enabled in the load callback whether or not the sprite was
 * found.
 */
using UnityEngine;
using UnityEngine.UI;
using TenEyes;

namespace PRIBEVIA
{
    public class MetacomUIEntry : ContentUIEntryBase
    {
        [SerializeField] private Image metacomImage;

        public override Texture2D Texture
        {
            get
            {
                return metacomImage.sprite.texture;
            }
        }

        /// <summary>
        /// This cell's whole image is the metacom symbol, so there is no separate icon to toggle.
        /// </summary>
        public override void ShowMetacomIcon(bool show){}

        public override void ShowTitle(bool show)
        {
            title.text = show ? defaultTitle : string.Empty;
        }

        /// <summary>
        /// The button stays disabled from here until the metacom load callback runs.
        /// </summary>
        protected override void RefreshUI()
        {
            title.text = Gesture.GestureData.FormattedName;
            defaultTitle = title.text;
            GetComponent<Button>().enabled = false;
            
            Singleton<CoreData>.Instance.Addressables.LoadAsset<Sprite>(Gesture.MetacomID, (img) =>
            {
                if (img == null && Singleton<CoreData>.Instance.LogLoadingErrors)
                {
                    Debug.LogError("Couldn't load metacom image with id: " + Gesture.MetacomID);
                }

                if (loaderSpinner != null)
                {
                    loaderSpinner.gameObject.SetActive(false);
                }

                metacomImage.sprite = img;
                GetComponent<Button>().enabled = true;
            });
        }

        protected override void ClearUI()
        {
            title.text = string.Empty;
            defaultTitle = title.text;
            metacomImage.sprite = null;
        }
    }
}
