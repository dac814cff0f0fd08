/*
 * Gesture cell that loads two images independently: the gesture picture, or its zoomed version,
 * and the metacom icon. Each load sets its own flag and then calls CheckIfFinishedLoading. The
 * spinner, the button and the click overlay change only once both flags are set. metacomImage2 is
 * shown only when it has a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TenEyes;

namespace PRIBEVIA
{
    public class GestureUIEntry : ContentUIEntryBase
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image metacomImage;
        [SerializeField] private Image metacomImage2;
        [SerializeField] protected GameObject clickOverlay;

        private bool imgLoaded;
        private bool mtcLoaded;
        private int numMTCLoaded;

        public override Texture2D Texture => backgroundImage.sprite.texture;

        /// <summary>
        /// The second icon follows the show flag only when it has a sprite; otherwise it stays
        /// hidden.
        /// </summary>
        public override void ShowMetacomIcon(bool show)
        {
            metacomImage.gameObject.SetActive(show);
            metacomImage2.gameObject.SetActive(metacomImage2.sprite == null ? false : show);
        }

        public override void ShowTitle(bool show)
        {
            title.text = show ? defaultTitle : string.Empty;
        }

        /// <summary>
        /// Resets both flags before starting the loads, so the button is re-enabled only after this
        /// entry's own images arrive.
        /// </summary>
        protected override void RefreshUI()
        {
            imgLoaded = false;
            mtcLoaded = false;

            metacomImage2.gameObject.SetActive(false);
            title.text = Gesture.GestureData.FormattedName;
            defaultTitle = title.text;
            GetComponent<Button>().enabled = false;

            // Picks the zoom image when the cell is in zoom mode. If the chosen asset does not
            // exist, it falls back to the placeholder; for example, Zoom true with no ZoomID asset
            // loads PlaceholderImageID.
            string g_id = Zoom ? Gesture.ZoomID : Gesture.ImageID;

            if (!Singleton<CoreData>.Instance.Addressables.AssetExists<Sprite>(g_id))
            {
                g_id = Gesture.PlaceholderImageID;
            }

            LoadAddressableImage(g_id, backgroundImage, () => 
            {
                imgLoaded = true;
            });

            LoadAddressableImage(Gesture.MetacomID, metacomImage, () =>
            {
                mtcLoaded = true;
            });
        }

        protected override void ClearUI()
        {
            title.text = string.Empty;
            defaultTitle = title.text;
            backgroundImage.sprite = null;
            metacomImage.sprite = null;
            metacomImage2.sprite = null;
        }

        /// <summary>
        /// Called after each of the two loads. The first completion does nothing, and the second
        /// hides the spinner and enables the button.
        /// </summary>
        protected void CheckIfFinishedLoading()
        {
            if (imgLoaded && mtcLoaded)
            {
                if (loaderSpinner != null)
                {
                    loaderSpinner.SetActive(false);
                }
                GetComponent<Button>().enabled = true;

                if (clickOverlay != null)
                {
                    clickOverlay.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Assigns whatever sprite arrives, including null. Activating the image can make the
        /// metacom icon visible whatever showMetacom says, so the visibility from CellData is
        /// applied again afterwards. The completion action runs before the finish check so the flag
        /// it sets is already counted.
        /// </summary>
        private void LoadAddressableImage(string id, Image imageObject, System.Action afterLoadingLogic)
        {
            Singleton<CoreData>.Instance.Addressables.LoadAsset<Sprite>(id, (img) =>
            {
                if (img == null && Singleton<CoreData>.Instance.LogLoadingErrors)
                {
                    Debug.LogError("Couldn't load image with id: " + id);
                }

                if (imageObject != null)
                {
                    imageObject.gameObject.SetActive(true);
                    imageObject.sprite = img;

                    if (CellData != null)
                    {
                        ShowMetacomIcon(CellData.showMetacom);
                    }
                }

                afterLoadingLogic?.Invoke();
                CheckIfFinishedLoading();
            });
        }
    }
}
