using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
    /// <summary>
    /// The editable grid of one layout type (poster or book) on the PrintLayoutScreen. Items keep
    /// the order of the stored list, and the add tile always comes last. Every change of items or
    /// title is written to the list that the PrintLayoutScreen has open.
    /// </summary>
    public class PrintLayoutContent : MonoBehaviour
    {
        /// <summary>
        /// Columns after ResetContent, the same as the screen's first filter button. Columns are
        /// not stored with the list.
        /// </summary>
        public const int DefaultColumns = 4;

        [SerializeField] private PDFLayout.Type contentType;
        [SerializeField] private PrintLayoutItem itemPrefab;
        [SerializeField] private PrintLayoutItem emptyItemPrefab;
        [SerializeField] private RectTransform itemParent;
        [SerializeField] private TMP_InputField titleInput;
        [SerializeField] private AddGestureItemMenu addItemPanel;
        [SerializeField] private bool addEmptyItemAfterAdding = true;
        [SerializeField] private Button deleteButton;

        public PDFLayout.Type ContentType => contentType;

        /// <summary>
        /// When false, the add tile goes away once a sign has been added through it.
        /// </summary>
        public bool AddEmptyItemAfterAdding => addEmptyItemAfterAdding;

        private readonly List<PrintLayoutItem> items = new List<PrintLayoutItem>();
        private PrintLayoutItem emptyItem;
        private int columns = DefaultColumns;
        private PDFLayout.Orientation orientation;
        private bool settingTitle;

        private string CurrentListName
        {
            get
            {
                PrintLayoutList list = CoreData.Instance.ScreenHandler.GetScreen<PrintLayoutScreen>().CurrentList;
                return list != null ? list.listName : null;
            }
        }

        private void Awake()
        {
            titleInput.onValueChanged.AddListener(OnTitleChanged);
        }

        /// <summary>
        /// Removes all items and the add tile and goes back to DefaultColumns. Title and
        /// orientation stay, as the screen sets them before it refills the items.
        /// </summary>
        public void ResetContent(bool addEmptyItem = true)
        {
            foreach (PrintLayoutItem item in items)
            {
                Destroy(item.gameObject);
            }
            items.Clear();
            RemoveEmptyItem();

            columns = DefaultColumns;
            RefreshDeleteButton();

            if (addEmptyItem)
            {
                AddEmptyItem();
            }
        }

        public void AddItem(Gesture gesture, bool zoom)
        {
            PrintLayoutItem item = Instantiate(itemPrefab, itemParent);
            item.SetGesture(gesture, zoom);
            item.OnSelectionChanged += OnItemSelectionChanged;
            items.Add(item);

            if (emptyItem != null)
            {
                emptyItem.transform.SetAsLastSibling();
            }
            RefreshLayout();
        }

        /// <summary>
        /// There is at most one add tile; a second call only moves it to the end.
        /// </summary>
        public void AddEmptyItem()
        {
            if (emptyItem == null)
            {
                emptyItem = Instantiate(emptyItemPrefab, itemParent);
                emptyItem.GetComponent<Button>().onClick.AddListener(TryAddItemFromOverlay);
            }

            emptyItem.transform.SetAsLastSibling();
            RefreshLayout();
        }

        public void SetColums(int columnCount)
        {
            columns = Math.Max(1, columnCount);
            RefreshLayout();
        }

        /// <summary>
        /// Shows the title without storing it; only the user's edits are stored.
        /// </summary>
        public void SetTitle(string title)
        {
            settingTitle = true;
            titleInput.text = title;
            settingTitle = false;
        }

        public void SetFormat(PDFLayout.Orientation layoutOrientation)
        {
            orientation = layoutOrientation;
        }

        /// <summary>
        /// An emptied layout gets its add tile back, so it can be filled again.
        /// </summary>
        public void DeleteSelectedEntries()
        {
            List<PrintLayoutItem> selectedItems = items.Where(item => item.IsSelected).ToList();
            if (selectedItems.Count > 0)
            {
                string listName = CurrentListName;
                if (listName == null)
                {
                    Debug.LogError("PrintLayoutContent.DeleteSelectedEntries(): No print layout list is open, the stored list stays unchanged");
                }

                foreach (PrintLayoutItem item in selectedItems)
                {
                    if (listName != null)
                    {
                        CoreData.Instance.PrintLayoutListsHandler.RemoveGestureFromList(listName, item.Gesture, item.Zoom);
                    }
                    items.Remove(item);
                    Destroy(item.gameObject);
                }
            }

            if (items.Count == 0)
            {
                AddEmptyItem();
            }
            RefreshDeleteButton();
            RefreshLayout();
        }

        public PDFContentObject GetPDFContent()
        {
            PDFContentObject content = new PDFContentObject
            {
                Title = titleInput.text,
                LayoutType = contentType,
                LayoutOrientation = orientation,
                Columns = columns
            };

            foreach (PrintLayoutItem item in items)
            {
                // A picture still loading goes into the PDF without a picture.
                Texture2D texture = item.Texture;
                content.Items.Add(new PDFContentObject.Item
                {
                    Picture = texture != null ? texture.EncodeToPNG() : null,
                    Name = item.Gesture.GestureData.FormattedName
                });
            }
            return content;
        }

        /// <summary>
        /// Opens the search panel as MyListScreen does; a picked sign is added to the layout and
        /// to the stored list.
        /// </summary>
        private void TryAddItemFromOverlay()
        {
            MenuOverlayScreen menuOverlay = CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>();
            menuOverlay.OpenMenuButtonPressed();
            menuOverlay.ShowContent((int)MenuOverlayContent.ContentType.AddGestureItem);

            addItemPanel.Setup((gesture, zoom) =>
            {
                if (gesture == null)
                {
                    return;
                }

                string listName = CurrentListName;
                if (listName == null)
                {
                    Debug.LogError("PrintLayoutContent.TryAddItemFromOverlay(): No print layout list is open, cannot add " + gesture.GestureData.id);
                    return;
                }

                AddItem(gesture, zoom);
                CoreData.Instance.PrintLayoutListsHandler.AddGestureToList(listName, gesture, zoom);

                if (!addEmptyItemAfterAdding)
                {
                    RemoveEmptyItem();
                    RefreshLayout();
                }
            });
        }

        private void RemoveEmptyItem()
        {
            if (emptyItem != null)
            {
                Destroy(emptyItem.gameObject);
                emptyItem = null;
            }
        }

        private void OnTitleChanged(string text)
        {
            if (settingTitle)
            {
                return;
            }

            string listName = CurrentListName;
            if (listName == null)
            {
                Debug.LogWarning("PrintLayoutContent.OnTitleChanged(): No print layout list is open, the title is not stored");
                return;
            }
            CoreData.Instance.PrintLayoutListsHandler.SetTitle(listName, text);
        }

        private void OnItemSelectionChanged(PrintLayoutItem item, bool isOn)
        {
            RefreshDeleteButton();
        }

        private void RefreshDeleteButton()
        {
            deleteButton.gameObject.SetActive(items.Any(item => item.IsSelected));
        }

        /// <summary>
        /// Square cells in the chosen columns across itemParent's width, from the top left (x to
        /// the right, y downwards as negative values), the add tile after the last item.
        /// </summary>
        private void RefreshLayout()
        {
            List<PrintLayoutItem> tiles = new List<PrintLayoutItem>(items);
            if (emptyItem != null)
            {
                tiles.Add(emptyItem);
            }

            float cellSize = itemParent.rect.width / columns;
            for (int i = 0; i < tiles.Count; i++)
            {
                tiles[i].RectTrans.sizeDelta = new Vector2(cellSize, cellSize);
                tiles[i].RectTrans.anchoredPosition = new Vector2((i % columns) * cellSize, -(i / columns) * cellSize);
            }
        }
    }
}
