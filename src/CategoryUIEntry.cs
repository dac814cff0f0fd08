/*
 * Grid cell that shows a category's name and its image. The image id depends on whether the cell
 * was set up as barrier-free. The image is loaded asynchronously, and the cell's button stays
 * disabled until the load callback has run. The callback checks that the cell still exists and
 * still holds the same data, so a late load cannot overwrite a reused cell.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TenEyes;
using TenEyes.Models;

namespace PRIBEVIA
{
    public class CategoryUIEntry : ContentUIEntryBase
    {
        [SerializeField] private Image categoryImage;

        /// <summary>
        /// Reads the texture of the currently assigned sprite, so it depends on the category image
        /// having been loaded.
        /// </summary>
        public override Texture2D Texture
        {
            get
            {
                return categoryImage.sprite.texture;
            }
        }

        /// <summary>
        /// Category cells have no metacom icon, so this does nothing.
        /// </summary>
        public override void ShowMetacomIcon(bool show){}

        public override void ShowTitle(bool show)
        {
            title.text = show ? defaultTitle : string.Empty;
        }

        /// <summary>
        /// Captures the cell data at request time so the load callback can tell whether the cell
        /// was reused for another entry in the meantime.
        /// </summary>
        protected override void RefreshUI()
        {
            title.text = Category.categoryName;
            defaultTitle = title.text;
            GetComponent<Button>().enabled = false;

            string id = IsBarrierfreeCategory ? Category.MetacomImageID : Category.SignImageID;
            ICellData requestedData = currentData;

            Singleton<CoreData>.Instance.Addressables.LoadAsset<Sprite>(id, (img) =>
            {
                // A cell destroyed or given other data meanwhile keeps what it shows now.
                if (this == null || currentData != requestedData)
                {
                    return;
                }

                // A failed load, giving a null sprite, still hides the spinner and enables the
                // button; it is only logged when LogLoadingErrors is set.
                if (img == null && Singleton<CoreData>.Instance.LogLoadingErrors)
                {
                    Debug.LogError("Couldn't load category image with id: " + id);
                }

                if (loaderSpinner != null)
                {
                    loaderSpinner.gameObject.SetActive(false);
                }
                
                categoryImage.sprite = img;
                GetComponent<Button>().enabled = true;
            });
        }

        protected override void ClearUI()
        {
            title.text = string.Empty;
            defaultTitle = title.text;
            categoryImage.sprite = null;
        }
    }
}
