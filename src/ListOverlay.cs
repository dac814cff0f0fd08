/*
 * Drives a slide-in side menu that lists the names of either gesture lists or print layouts and
 * lets the user open one, add a gesture to one, create a new one or delete one. The stored overlay
 * type, set through SetType or OpenedAsAddGesture before Show, decides which collection handler is
 * read and what each entry button does. RefreshListEntries keeps one button per collection name in
 * listEntries, and SetButtonCallbacks must run after it so new buttons get click handlers. Three
 * panels (the inherited default one, the list panel and the add-list panel) are moved with
 * SlideAnimation, and currentShownMenu tells GoBack which way to go.
 */
using System.Collections.Generic;
using System.Linq;
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PRIBEVIA
{
    public class ListOverlay : MenuOverlayContent
    {
        /// <summary>
        /// The gesture types read from the gesture list handler and the print types from the print
        /// layout handler. The two Add types also add the held gesture when an entry is clicked.
        /// The int passed to SetType maps to these by position, from 0 for GestureList to 3 for
        /// AddGestureToPrintLayout.
        /// </summary>
        public enum ListOverlayType
        {
            GestureList,
            PrintLayout,
            AddGestureToList,
            AddGestureToPrintLayout
        }

        [SerializeField] private GameObject listEntryButtonPrefab;
        [SerializeField] private MyListScreen myListScreen;
        [SerializeField] private PrintLayoutScreen printLayoutScreen;
        [SerializeField] private RectTransform myListMenuOverlay;
        [SerializeField] private RectTransform addListMenuOverlay;
        [SerializeField] private RectTransform listEntryContentParent;
        [SerializeField] private Image titleIcon;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private Sprite gestureListIcon;
        [SerializeField] private Sprite printLayoutListIcon;

        /// <summary>
        /// Maps each collection name to its entry button. The button's parent object is the whole
        /// entry: it also holds the delete button, and it is what gets destroyed.
        /// </summary>
        private Dictionary<string, TextButton> listEntries = new Dictionary<string, TextButton>();
        /// <summary>
        /// Holds the gesture and zoom flag from OpenedAsAddGesture. The Add callbacks read it at
        /// click time, so the latest call wins, and it stays null until that method has run.
        /// </summary>
        private Pair<Gesture, bool> gestureToAdd;

        private ListOverlayType currentOverlayType;

        /// <summary>
        /// Records whether the delete buttons are shown, so ToggleDeletionButtons knows which way
        /// to flip them.
        /// </summary>
        private bool deleteButtonsVisible = false;

        public override ContentType CType => ContentType.ListOverlay;

        protected override void Awake()
        {
            base.Awake();
            // Runs after base.Awake, so menuWidth has already been taken from the default panel's
            // width. The list and add-list panels are then parked one menu width to the right, out
            // of view.
            ResetOverlays();
        }

        /// <summary>
        /// Steps one panel back: the add-list panel slides back to the list panel, and the list
        /// panel back to the default panel. From the default panel the whole menu overlay closes
        /// instead. Any other shown panel gives null, and nothing happens.
        /// </summary>
        public void GoBack()
        {
            if (currentShownMenu == defaultMenuOverlay)
            {
                // go back to starting screen
                CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>().CloseMenu();
            }
            else
            {
                // switch between different menu overlays
                RectTransform otherMenuOverlay = currentShownMenu == addListMenuOverlay ? myListMenuOverlay : (currentShownMenu == myListMenuOverlay ? defaultMenuOverlay : null);
                // With reverse true, the current panel leaves to the right while the target comes
                // in from the left.
                if (otherMenuOverlay != null)
                {
                    // Stops a running slide first, so two coroutines never move the same panels at
                    // once.
                    StopAllCoroutines();
                    StartCoroutine(SlideAnimation(currentShownMenu, otherMenuOverlay, true, 0.3f));
                }
            }
        }

        public void SetType(int type)
        {
            // Enum.IsDefined checks the raw int, so a value such as 4 or -1 is logged and ignored,
            // and the previous type stays in place.
            if (!System.Enum.IsDefined(typeof(ListOverlayType), type))
            {
                Debug.LogError($"List content type {type} is not defined, cannot set!");
                return;
            }

            var listType = (ListOverlayType)type;
            currentOverlayType = listType;
        }

        public override void Show()
        {
            StopAllCoroutines();
            // Slides the default panel out to the left and the list panel in from the right. For
            // the Add types the time is 0, so the panels jump into place at once.
            StartCoroutine(SlideAnimation(defaultMenuOverlay, myListMenuOverlay, false, GetOpenTimeForCurrentType()));

            // Order matters here: entries must exist before callbacks are attached and delete
            // buttons hidden, and the title depends on the type already being set.
            RefreshListEntries();
            SetButtonCallbacks();
            HideDeletionButtons();
            SetTitle();
        }

        private void SetTitle()
        {
            // Both gesture-list types share one icon and title, and both print-layout types share
            // the other.
            switch (currentOverlayType)
            {
                case ListOverlayType.GestureList:
                case ListOverlayType.AddGestureToList:
                    titleIcon.sprite = gestureListIcon;
                    titleText.text = "Eigene Listen";
                    break;
                case ListOverlayType.PrintLayout:
                case ListOverlayType.AddGestureToPrintLayout:
                    titleIcon.sprite = printLayoutListIcon;
                    titleText.text = "Druckvorlagen";
                    break;
                default:
                    Debug.LogError($"ListOverlay(): cannot set title for overlay type: {currentOverlayType}");
                    break;
            }
        }

        /// <summary>
        /// Only the two Add types are accepted; anything else is logged and leaves the state
        /// unchanged. This method neither refreshes the entries nor slides the panels; Show does
        /// both.
        /// </summary>
        public void OpenedAsAddGesture(Gesture gestureToAdd, bool zoom, ListOverlayType addType)
        {
            if (addType != ListOverlayType.AddGestureToList && addType != ListOverlayType.AddGestureToPrintLayout)
            {
                Debug.LogError($"Wrong type given to open as add gesture, is given as: {addType}");
                return;
            }

            currentOverlayType = addType;

            this.gestureToAdd = new Pair<Gesture, bool>(gestureToAdd, zoom);

            SetButtonCallbacks();

            HideDeletionButtons();
        }

        private float GetOpenTimeForCurrentType()
        {
            // The browsing types animate for 0.3 seconds. The Add types get 0, which makes
            // SlideAnimation skip its loop and set the final positions directly.
            if (currentOverlayType == ListOverlayType.GestureList || 
                currentOverlayType == ListOverlayType.PrintLayout)
            {
                return 0.3f;
            }

            return 0;
        }

        private void SetButtonCallbacks()
        {
            // Each lambda captures its own btn, so a click uses that entry's key as the list name.
            foreach (var btn in listEntries)
            {
                // Clears the listeners from an earlier call, so repeated calls, for example after
                // a type change, don't stack handlers.
                btn.Value.onClick.RemoveAllListeners();

                switch (currentOverlayType)
                {
                    case ListOverlayType.GestureList:
                        
                        btn.Value.onClick.AddListener(() =>
                        {
                            CoreData.Instance.ScreenHandler.ShowScreen<MyListScreen>();
                            CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>().SlideOutMenuWithoutCallback();

                            myListScreen.SetListContent(btn.Key);
                        });
                        break;
                    case ListOverlayType.PrintLayout:
                        btn.Value.onClick.AddListener(() =>
                        {
                            printLayoutScreen.SetPrintLayoutListContent(btn.Key);

                            CoreData.Instance.ScreenHandler.ShowScreen<PrintLayoutScreen>();
                            CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>().SlideOutMenuWithoutCallback();
                        });
                        break;
                    case ListOverlayType.AddGestureToList:
                        btn.Value.onClick.AddListener(() =>
                        {
                            // If no gesture was set, the click still opens the chosen list; only
                            // the adding is skipped, with a warning.
                            if (gestureToAdd != null)
                            {
                                CoreData.Instance.GestureListsHandler.AddGestureToList(btn.Key, gestureToAdd.First, gestureToAdd.Second);
                            }
                            else
                            {
                                Debug.LogWarning($"Cannot add gesture, is null!");
                            }
                            
                            CoreData.Instance.ScreenHandler.ShowScreen<MyListScreen>();
                            CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>().SlideOutMenuWithoutCallback();

                            myListScreen.SetListContent(btn.Key);
                        });

                        break;
                    case ListOverlayType.AddGestureToPrintLayout:
                        btn.Value.onClick.AddListener(() =>
                        {
                            if (gestureToAdd != null)
                            {
                                CoreData.Instance.PrintLayoutListsHandler.AddGestureToList(btn.Key, gestureToAdd.First, gestureToAdd.Second);
                            }
                            else
                            {
                                Debug.LogWarning($"Cannot add gesture, is null!");
                            }

                            printLayoutScreen.SetPrintLayoutListContent(btn.Key);

                            CoreData.Instance.ScreenHandler.ShowScreen<PrintLayoutScreen>();
                            CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>().SlideOutMenuWithoutCallback();
                        });
                        break;
                    default:
                        Debug.LogError($"Cannot set button callback for overlay type: {currentOverlayType}");
                        break;
                }
            }
        }

        public void NewListAdded(TMP_InputField listNameInput)
        {
            // Empty input creates nothing, but every path ends in BackFromAddList, so the add-list
            // panel always slides back to the list panel.
            string newList = listNameInput.text;
            if (!string.IsNullOrEmpty(newList))
            {
                // Existence is checked in the handler that matches the type, so the same name may
                // exist once as a gesture list and once as a print layout.
                if ((currentOverlayType == ListOverlayType.GestureList || currentOverlayType == ListOverlayType.AddGestureToList) && !CoreData.Instance.GestureListsHandler.ListExists(newList) ||
                    (currentOverlayType == ListOverlayType.PrintLayout || currentOverlayType == ListOverlayType.AddGestureToPrintLayout) && !CoreData.Instance.PrintLayoutListsHandler.ListExists(newList))
                {
                    if (currentOverlayType == ListOverlayType.GestureList || 
                        currentOverlayType == ListOverlayType.AddGestureToList)
                    {
                        CoreData.Instance.GestureListsHandler.AddNewGestureList(newList);
                    } 
                    else if (currentOverlayType == ListOverlayType.PrintLayout || 
                             currentOverlayType == ListOverlayType.AddGestureToPrintLayout)
                    {
                        CoreData.Instance.PrintLayoutListsHandler.AddNewGestureList(newList);
                    }

                    // The new name needs a button first and then a click handler, hence both calls
                    // in this order.
                    RefreshListEntries();
                    SetButtonCallbacks();
                }
                else
                {
                    Debug.LogWarning($"Cannot add list {newList}, already exists for overlay type: {currentOverlayType}");
                }
            }
            BackFromAddList();
        }

        public void ShowAddListMenu()
        {
            HideDeletionButtons();

            StopAllCoroutines();
            // Slides the list panel out to the left and the add-list panel in from the right. The
            // delete buttons are hidden first so they are not left showing.
            StartCoroutine(SlideAnimation(myListMenuOverlay, addListMenuOverlay, false, 0.3f));
        }

        public void BackFromAddList()
        {
            HideDeletionButtons();

            StopAllCoroutines();
            StartCoroutine(SlideAnimation(addListMenuOverlay, myListMenuOverlay, true, 0.3f));
        }

        public void ToggleDeletionButtons()
        {
            if (deleteButtonsVisible)
            {
                HideDeletionButtons();
            }
            else
            {
                ShowDeleteButtons();
            }
        }
        
        public void ShowDeleteButtons()
        {
            foreach (var entry in listEntries)
            {
                // Searches the entry's root with inactive objects included, because the delete
                // button is normally inactive at this point.
                var deleteButton = entry.Value.transform.parent.GetComponentInChildren<Button>(true);
                if (deleteButton != null)
                {
                    deleteButton.gameObject.SetActive(true);

                    // Replaces any handler from an earlier toggle, so one click triggers one
                    // deletion.
                    deleteButton.onClick.RemoveAllListeners();
                    deleteButton.onClick.AddListener(() =>
                    {
                        // The handler is chosen by the type at click time, not by the type when
                        // the button was shown.
                        if (currentOverlayType == ListOverlayType.GestureList || currentOverlayType == ListOverlayType.AddGestureToList)
                        {
                            CoreData.Instance.GestureListsHandler.RemoveList(entry.Key);
                        }
                        else if (currentOverlayType == ListOverlayType.PrintLayout || currentOverlayType == ListOverlayType.AddGestureToPrintLayout)
                        {
                            CoreData.Instance.PrintLayoutListsHandler.RemoveList(entry.Key);
                        }

                        // The entry leaves the dictionary and the scene at once. The refresh that
                        // follows re-syncs the remaining entries and their highlights.
                        listEntries.Remove(entry.Key);
                        DestroyImmediate(entry.Value.transform.parent.gameObject);

                        RefreshListEntries();

                        // If the removed list was showing on the list screen or the print layout
                        // screen, the app falls back to the start screen.
                        if (IsListOpen(entry.Key))
                        {
                            CoreData.Instance.ScreenHandler.ShowScreen<StartScreen>();
                        }
                    });
                }
            }

            deleteButtonsVisible = true;
        }

        public void HideDeletionButtons()
        {
            foreach (var entry in listEntries)
            {
                // Without the includeInactive flag, this finds only active buttons. A delete
                // button that is already inactive is skipped and stays hidden.
                var deleteButton = entry.Value.transform.parent.GetComponentInChildren<Button>();
                if (deleteButton != null)
                {
                    deleteButton.gameObject.SetActive(false);
                }
            }

            deleteButtonsVisible = false;
        }

        public void ResetOverlays()
        {
            // Puts the default panel in view and the other two one menu width to the right, which
            // is the start state Show slides from. It is called from Awake and after the menu
            // slides out.
            defaultMenuOverlay.anchoredPosition = Vector2.zero;
            myListMenuOverlay.anchoredPosition = new Vector2(menuWidth, 0);
            addListMenuOverlay.anchoredPosition = new Vector2(menuWidth, 0);
        }

        public void RefreshListEntries()
        {
            // If the type matches neither pair, this list stays empty and every existing entry is
            // removed below.
            List<string> collectionEntries = new List<string>();
            if (currentOverlayType == ListOverlayType.GestureList ||
                currentOverlayType == ListOverlayType.AddGestureToList)
            {
                collectionEntries = CoreData.Instance.GestureListsHandler.GestureCollections;
            }
            else if (currentOverlayType == ListOverlayType.PrintLayout ||
                     currentOverlayType == ListOverlayType.AddGestureToPrintLayout)
            {
                collectionEntries = CoreData.Instance.PrintLayoutListsHandler.GestureCollections;
            }

            // Starts by marking every current entry for removal; names still in the collection are
            // taken off this list.
            List<string> toRemove = new List<string>(listEntries.Keys);

            // Add missing entries
            for (int i = 0; i < collectionEntries.Count; i++)
            {
                // A name that appears twice in the collection gets only one button, since on its
                // second appearance it is already a key.
                if (!listEntries.ContainsKey(collectionEntries[i]))
                {
                    // Instantiate a new button
                    var btn = Instantiate(listEntryButtonPrefab, listEntryContentParent).GetComponentInChildren<TextButton>();
                    // The label shows the collection name, which is also the dictionary key and
                    // the value the callbacks pass on.
                    btn.GetComponentInChildren<TMP_Text>().text = collectionEntries[i];
                    listEntries.Add(collectionEntries[i], btn);
                }
                else
                {
                    // Remove from removal list, so it doesnt get deleted
                    toRemove.Remove(collectionEntries[i]);
                }
            }

            // Remove unnecessary entries
            for (int i = 0; i < toRemove.Count; i++)
            {
                // Destroys the entry's root object before dropping the key. New buttons created
                // above have no click handler until SetButtonCallbacks runs.
                DestroyImmediate(listEntries[toRemove[i]].transform.parent.gameObject);
                listEntries.Remove(toRemove[i]);
            }

            foreach (var entry in listEntries)
            {
                // Highlights the entry whose list is currently open on its screen.
                entry.Value.HighlightEntry(IsListOpen(entry.Key));
            }
        }

        private bool IsListOpen(string listId)
        {
            // The print layout screen is checked first and compares the name inside its current
            // list. The list screen compares its current list value directly. With neither screen
            // open, nothing is highlighted.
            if (CoreData.Instance.ScreenHandler.IsOpen<PrintLayoutScreen>())
            {
                return listId == CoreData.Instance.ScreenHandler.GetScreen<PrintLayoutScreen>().CurrentList.listName;
            }
            else if (CoreData.Instance.ScreenHandler.IsOpen<MyListScreen>())
            {
                return listId == CoreData.Instance.ScreenHandler.GetScreen<MyListScreen>().CurrentList;
            }

            return false;
        }
    }
}
