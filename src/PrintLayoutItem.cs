using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
    /// <summary>
    /// A tile of a print layout or list grid: either a sign with its picture, name and selection
    /// toggle, or the "add" tile, whose Button on the root is wired by the grid that creates it.
    /// </summary>
    public class PrintLayoutItem : MonoBehaviour
    {
        [SerializeField] private Image picture;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private Toggle selectionToggle;

        public event Action<PrintLayoutItem, bool> OnSelectionChanged;

        public RectTransform RectTrans => transform as RectTransform;

        public Gesture Gesture { get; private set; }
        public bool Zoom { get; private set; }

        public bool IsSelected => selectionToggle != null && selectionToggle.isOn;

        /// <summary>
        /// Null until the picture has loaded.
        /// </summary>
        public Texture2D Texture => picture != null && picture.sprite != null ? picture.sprite.texture : null;

        private void Awake()
        {
            if (selectionToggle != null)
            {
                selectionToggle.onValueChanged.AddListener(isOn =>
                {
                    OnSelectionChanged?.Invoke(this, isOn);
                });
            }
        }

        /// <summary>
        /// Shows the zoomed or normal picture of the sign; when that asset does not exist, the
        /// placeholder picture is shown instead.
        /// </summary>
        public void SetGesture(Gesture gesture, bool zoom)
        {
            Gesture = gesture;
            Zoom = zoom;

            nameText.text = gesture.GestureData.FormattedName;
            picture.sprite = null;

            string imageID = zoom ? gesture.ZoomID : gesture.ImageID;
            if (!CoreData.Instance.Addressables.AssetExists<Sprite>(imageID))
            {
                imageID = Gesture.PlaceholderImageID;
            }

            CoreData.Instance.Addressables.LoadAsset<Sprite>(imageID, sprite =>
            {
                // The item may have been deleted while its picture was loading.
                if (this == null)
                {
                    return;
                }

                if (sprite == null)
                {
                    Debug.LogWarning("PrintLayoutItem.SetGesture(): Couldn't load image with id " + imageID);
                }
                picture.sprite = sprite;
            });
        }
    }
}
