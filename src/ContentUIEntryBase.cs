/*
 * Base for the reusable cells of the infinite scroll. OnUpdate looks at the cell's data type and
 * passes it to InitWithGesture or InitWithCategory. Each of these stores the entry's properties,
 * calls ClearUI and then the subclass's RefreshUI, and rewires the button. Display settings from
 * CellData are applied on every update, even when the same data object makes the init methods
 * return early. The two data classes below are the only payloads OnUpdate accepts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using HowTungTung;
using TenEyes.Models;
using TenEyes;

namespace PRIBEVIA
{
    public abstract class ContentUIEntryBase : InfiniteCell
    {
        [SerializeField] protected Button button;
        [SerializeField] protected GameObject loaderSpinner;
        [SerializeField] protected Toggle selectionToggle;
        [SerializeField] protected TMP_Text title;

        /// <summary>
        /// Title text set by the subclass's RefreshUI; ShowTitle restores it after the title was
        /// hidden.
        /// </summary>
        protected string defaultTitle;
        /// <summary>
        /// Compared by reference to skip re-initialising a cell that already shows this data;
        /// subclasses also compare it in async callbacks.
        /// </summary>
        protected ICellData currentData;

        public abstract Texture2D Texture { get; }
        public abstract void ShowMetacomIcon(bool show);
        public abstract void ShowTitle(bool show);

        protected abstract void ClearUI();
        protected abstract void RefreshUI();
        
        /// <summary>
        /// Static, so one subscriber hears selection changes from every entry; it is raised only by
        /// gesture cells that have a selection toggle.
        /// </summary>
        [HideInInspector]
        public static event System.Action<ContentUIEntryBase, bool> OnSelectionTogglChanged;

        public Gesture Gesture { get; private set; }
        public bool Zoom { get; private set; }
        public DBCategory Category { get; private set; }

        public bool IsCategory { get; private set; }
        public bool IsBarrierfreeCategory { get; private set; }

        public override void OnUpdate()
        {
            RectTransform.sizeDelta = CellData.cellSize;

            CellDataForGesture gestureData = CellData.data as CellDataForGesture;

            if (gestureData == null)
            {
                CellDataForCategory categoryData = CellData.data as CellDataForCategory;

                if (categoryData == null)
                {
                    Debug.LogError("Cannot set entry, no valid cell data is given!");
                }
                else
                {
                    InitWithCategory(categoryData);
                }
            }
            else
            {
                InitWithGesture(gestureData);
            }

            // Applied after initialisation, so settings such as a hidden title override the title
            // that RefreshUI just set.
            SetTitleFontSize(CellData.fontSize);
            ShowMetacomIcon(CellData.showMetacom);
            ShowTitle(CellData.showTitle);
        }

        /// <summary>
        /// Cells are reused, so listeners from the previous data are removed before new ones are
        /// added. The two click listeners run in the order they were added: the video screen
        /// receives the gesture first, and only then is it shown.
        /// </summary>
        public virtual void InitWithGesture(CellDataForGesture data)
        {
            if (currentData == data)
            {
                return;
            }
            currentData = data;

            Gesture = data.Gesture;
            Zoom = data.InZoom;

            Category = data.Gesture.Category;
            IsCategory = false;
            IsBarrierfreeCategory = false;

            ClearUI();
            RefreshUI();

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                data.Video.SetGesture(Gesture, true);
            });
        
            button.onClick.AddListener(() =>
            {
                Singleton<CoreData>.Instance.ScreenHandler.ShowScreen(data.Video, false);
            });

            if (selectionToggle != null)
            {
                selectionToggle.onValueChanged.RemoveAllListeners();
                selectionToggle.onValueChanged.AddListener(isOn =>
                {
                    OnSelectionTogglChanged?.Invoke(this, isOn);
                });
            }
        }
        
        /// <summary>
        /// Clears Gesture and points the button's single listener at the level's click callback,
        /// which is how CategoryScrollView drills down.
        /// </summary>
        public virtual void InitWithCategory(CellDataForCategory data)
        {
            if (currentData == data)
            {
                return;
            }
            currentData = data;

            Gesture = null;

            Category = data.Category;
            IsCategory = true;
            IsBarrierfreeCategory = data.BarrierfreeOnly;

            ClearUI();
            RefreshUI();
            
            button.interactable = true;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                data.OnCategoryClicked(Category);
            });
        }

        public void SetTitleFontSize(int fontSize)
        {
            title.fontSize = fontSize;
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        private void OnDestroy()
        {
        }
    }

    /// <summary>
    /// Payload for a gesture cell; the private parameterless constructor forces every instance to
    /// supply gesture, zoom flag and video screen.
    /// </summary>
    public class CellDataForGesture : ICellData
    {
        public Gesture Gesture { get; private set; }
        public bool InZoom { get; private set; }
        public VideoScreen Video { get; private set; }
        
        private CellDataForGesture() { }

        public CellDataForGesture(Gesture gesture, bool zoom, VideoScreen video)
        {
            Gesture = gesture;
            Video = video;
            InZoom = zoom;
        }
    }
    
    /// <summary>
    /// Payload for a category cell; OnCategoryClicked is the callback the cell's button invokes
    /// with its category.
    /// </summary>
    public class CellDataForCategory : ICellData
    {
        public DBCategory Category { get; private set; }
        public bool BarrierfreeOnly { get; private set; }
        public System.Action<DBCategory> OnCategoryClicked { get; private set; }
        
        private CellDataForCategory() { }

        public CellDataForCategory(DBCategory category, bool barrierFree, System.Action<DBCategory> onCategoryClicked)
        {
            Category = category;
            BarrierfreeOnly = barrierFree;
            OnCategoryClicked = onCategoryClicked;
        }
    }
}
