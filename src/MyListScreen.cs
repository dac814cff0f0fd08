/*
 * Shows the gestures of one saved gesture list in a grid, with filter toggles, multi-select
 * deletion and a trailing "add" tile. SetListContent reads the list's gesture IDs from
 * GestureListsHandler, resolves them through GestureContainer, loads them into the scroll view and
 * places the add tile once loading completes. Selection changes arrive through the static
 * OnSelectionTogglChanged event and are collected in selectedEntries, which controls the delete
 * button and is what DeleteSelectedEntries removes from both the stored list and the view. The add
 * tile is repositioned after each layout refresh and whenever scrolling moves the last visible
 * cell.
 */
using System.Collections.Generic;
using System.Linq;
using HowTungTung;
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
    public class MyListScreen : ScreenBase
    {
        [SerializeField] private FilterToggleButton filterButtonAll;
        [SerializeField] private FilterToggleButton filterButtonText;
        [SerializeField] private FilterToggleButton filterButtonGestureOnly;
        [SerializeField] private GestureScrollView gestureScrollView;

        [SerializeField] private MenuOverlayScreen menuOverlay;
        [SerializeField] private ListOverlay listOverlay;

        [SerializeField] private TMP_Text title;

        [SerializeField] private Button deleteButton;

        [SerializeField] private PrintLayoutItem emptyAddItemPrefab;
        [SerializeField] private PrintLayoutItem addItem;
        [SerializeField] private AddGestureItemMenu addItemPanel;

        private List<FilterType> filterTypes = new();
        /// <summary>
        /// Name of the list on screen, set by SetListContent and used as the key for every add and
        /// remove call to GestureListsHandler; null until SetListContent has run.
        /// </summary>
        private string currentList;
        /// <summary>
        /// Entries whose selection toggle is on, kept free of duplicates by
        /// OnSelectionTogglChanged.
        /// </summary>
        private List<ContentUIEntryBase> selectedEntries = new();

        /// <summary>
        /// Anchored y of the last active cell seen by CheckForScrollChange; starting at
        /// float.MaxValue makes the first scroll event with any active cell trigger a relayout.
        /// </summary>
        private float lastMinYPos = float.MaxValue;

        public string CurrentList => currentList;

        /// <summary>
        /// These listeners are added once for the object's lifetime, so each toggle applies its own
        /// filter type directly to the scroll view.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Filter Types Start
            filterButtonAll.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.AllInfos);
            });

            filterButtonText.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.OnlyText);
            });

            filterButtonGestureOnly.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.GestureOnly);
            });
            // Filter Types End
        }

        public override void OnGetVisible()
        {
            base.OnGetVisible();

            // A fresh visit always resets to the "all" filter; after going back, the first toggle
            // that is on gets its click replayed to re-apply the user's filter to the reloaded view.
            if (!Singleton<CoreData>.Instance.ScreenHandler.LastGoBack)
                filterButtonAll.onClick?.Invoke();
            else if (filterButtonAll != null && filterButtonAll.isOn)
                filterButtonAll.onClick?.Invoke();
            else if (filterButtonGestureOnly != null && filterButtonGestureOnly.isOn)
                filterButtonGestureOnly.onClick?.Invoke();
            else if (filterButtonText != null && filterButtonText.isOn)
                filterButtonText.onClick?.Invoke();
            // Added on every visibility and removed again on hide.
            gestureScrollView.OnLayoutRefreshed += RefreshAddItemButtonLayout;
            // Fires on every change of scroll position; CheckForScrollChange then relayouts the
            // add tile only if the last visible cell has moved.
            gestureScrollView.InfiniteScroll.scrollRect.onValueChanged.AddListener(CheckForScrollChange);
            ContentUIEntryBase.OnSelectionTogglChanged += OnSelectionTogglChanged;
        }

        public override void OnGetInvisible()
        {
            base.OnGetInvisible();

            // The event is declared static on ContentUIEntryBase, so without this a hidden screen
            // would keep tracking selections and switching its delete button.
            ContentUIEntryBase.OnSelectionTogglChanged -= OnSelectionTogglChanged;
            gestureScrollView.OnLayoutRefreshed -= RefreshAddItemButtonLayout;
            gestureScrollView.InfiniteScroll.scrollRect.onValueChanged.RemoveListener(CheckForScrollChange);
        }

        public void SetListContent(string listName)
        {
            // The bool stored with each ID is carried through unchanged into the pair handed to
            // the view.
            List<Pair<string, bool>> gestureIDs = Singleton<CoreData>.Instance.GestureListsHandler.GetGestureList(listName).gestureIDs;
            List<Pair<Gesture, bool>> gesturesToShow = new();
            foreach (Pair<string, bool> gestureID in gestureIDs)
            {
                Gesture gesture = Singleton<CoreData>.Instance.GestureContainer.GetGesture(gestureID.First);
                gesturesToShow.Add(new Pair<Gesture, bool>(gesture, gestureID.Second));
            }

            title.text = listName;
            currentList = listName;

            // A selection from the previously shown list must not survive, because
            // DeleteSelectedEntries would remove those entries from currentList, which now names
            // the new list.
            selectedEntries.Clear();
            deleteButton.gameObject.SetActive(false);

            gestureScrollView.Reset();
            // The add tile is placed in the completion callback, after the gestures are loaded, so
            // RefreshAddItemButtonLayout can find the last cell.
            gestureScrollView.LoadGestures(gesturesToShow, () =>
            {
                AddEmptyItem();
            });
        }

        /// <summary>
        /// Keeps selectedEntries as a set and shows the delete button whenever at least one entry
        /// is selected; for example, selecting A and B gives a count of 2 and a visible button, and
        /// deselecting both hides it again.
        /// </summary>
        private void OnSelectionTogglChanged(ContentUIEntryBase entry, bool isOn)
        {
            if (isOn)
            {
                if (!selectedEntries.Contains(entry))
                {
                    selectedEntries.Add(entry);
                }
            }
            else
            {
                if (selectedEntries.Contains(entry))
                {
                    selectedEntries.Remove(entry);
                }
            }

            deleteButton.gameObject.SetActive(selectedEntries.Count > 0);
        }

        /// <summary>
        /// The tile is instantiated under the scroll content only when addItem is not yet set;
        /// later calls just reposition the existing one.
        /// </summary>
        public void AddEmptyItem()
        {
            if (addItem != null)
            {
                RefreshAddItemButtonLayout();
                return;
            }

            addItem = Instantiate(emptyAddItemPrefab, gestureScrollView.Content);

            Button addButton = addItem.GetComponent<Button>();
            if (addButton != null)
            {
                // Clearing first leaves the prefab's button with this one handler only.
                addButton.onClick.RemoveAllListeners();
                addButton.onClick.AddListener(() =>
                {
                    TryAddItemFromOverlay(addItem);
                });
            }
            RefreshAddItemButtonLayout();
        }

        /// <summary>
        /// Opens the menu overlay on content 2 and hands the add panel a callback; a null gesture
        /// adds nothing, otherwise the gesture goes into the view and into the stored list under
        /// currentList, then the tile moves behind it.
        /// </summary>
        public void TryAddItemFromOverlay(PrintLayoutItem caller)
        {
            // This local shadows the serialized menuOverlay field, so the overlay used here is the
            // one registered with the screen handler.
            MenuOverlayScreen menuOverlay = Singleton<CoreData>.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>();
            menuOverlay.OpenMenuButtonPressed();
            menuOverlay.ShowContent(2);

            addItemPanel.Setup((gesture, Zoom) =>
            {
                if (gesture != null)
                {
                    gestureScrollView.AddNewEntry(gesture, Zoom);
                    Singleton<CoreData>.Instance.GestureListsHandler.AddGestureToList(currentList, gesture, Zoom);
                    RefreshAddItemButtonLayout();
                }
            });
        }

        public void OnOpenListButtonClicked()
        {
            // The list overlay's type is set before the menu opens on content 1.
            listOverlay.SetType((int)ListOverlay.ListOverlayType.GestureList);
            menuOverlay.OpenMenuButtonPressed();
            menuOverlay.ShowContent(1);
        }

        /// <summary>
        /// Removes each selected entry from the stored list by its gesture and flag, then from the
        /// view in one call; the selection is cleared and the button hidden even when nothing was
        /// selected.
        /// </summary>
        public void DeleteSelectedEntries()
        {
            if (selectedEntries.Count > 0)
            {
                foreach (ContentUIEntryBase entry in selectedEntries)
                {
                    Singleton<CoreData>.Instance.GestureListsHandler.RemoveGestureFromList(currentList, entry.Gesture, entry.Zoom);
                }
                // ToArray passes a copy, so clearing selectedEntries right after does not change
                // what the view removes.
                gestureScrollView.RemoveGestureEntry(selectedEntries.ToArray());
            }
            selectedEntries.Clear();
            deleteButton.gameObject.SetActive(false);
        }
        private void CheckForScrollChange(Vector2 normalizedPostion)
        {
            // Only active cells count, because the recycled cells of the infinite scroll that are
            // switched off do not mark where content ends.
            var activeCells = gestureScrollView.InfiniteScroll.cellList.Where(c => c != null && c.gameObject.activeSelf).ToList();
            if (activeCells.Count() == 0)
                return;
            float cY = activeCells.Last().RectTransform.anchoredPosition.y;
            if (cY != lastMinYPos)
            {
                lastMinYPos = cY;
                RefreshAddItemButtonLayout();
            }
        }

        /// <summary>
        /// Sizes the tile like a grid cell and places it right of the last active cell, wrapping to
        /// a new row when it would pass the grid's width. Example: grid width 600, tile 200 by 200,
        /// last cell at (400, -300) with width 200 gives x 600; 600 + 200 &gt; 600, so the tile
        /// goes to (0, -500) and the content height becomes 500 + 200 = 700. With the last cell at
        /// (200, -300) it stays at (400, -300).
        /// </summary>
        private void RefreshAddItemButtonLayout()
        {
            if (addItem != null)
            {
                addItem.RectTrans.sizeDelta = gestureScrollView.InfiniteScroll.CurrentCellSize;
                // Reset to the origin first, so the tile stays there whenever the early returns
                // below are taken.
                addItem.RectTrans.anchoredPosition = Vector2.zero;
                if (gestureScrollView.InfiniteScroll.cellList == null || gestureScrollView.InfiniteScroll.cellList.Count == 0)
                    return;
                var activeCells = gestureScrollView.InfiniteScroll.cellList.Where(c => c != null && c.gameObject.activeSelf).ToList();
                if (activeCells.Count() == 0)
                    return;

                InfiniteCell lastCell = activeCells.Last();
                Vector2 pos = lastCell != null ? lastCell.RectTransform.anchoredPosition + new Vector2(lastCell.RectTransform.rect.width, 0) : Vector2.zero;
                float widthOfGrid = gestureScrollView.InfiniteScroll.GetComponent<RectTransform>().rect.width;
                if (pos.x + addItem.RectTrans.rect.width > widthOfGrid)
                {
                    pos = new Vector2(0, pos.y - (addItem.RectTrans.rect.height));
                    // After wrapping, the content is made tall enough to include the new row,
                    // otherwise the tile could not be scrolled into view.
                    gestureScrollView.InfiniteScroll.scrollRect.content.sizeDelta = new Vector2(0, (Mathf.Abs(pos.y) + addItem.RectTrans.sizeDelta.y));
                }

                addItem.RectTrans.anchoredPosition = pos;
            }
        }
    }
}
