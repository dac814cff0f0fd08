/*
 * Builds the main scene's object tree in code and returns it still inactive, so the caller decides
 * when it wakes. Build first creates every screen object under the ScreenHandler, so any builder
 * can be handed a reference to any other screen before that screen has children. One Prefabs
 * instance then makes each prefab once, and the Build helpers fill one screen each and set its
 * serialized fields. BuildMenu must run before the video, list and print builders, because it
 * returns the ListOverlay and AddGestureItemMenu they point at. Several objects end up shared
 * between screens: the search bar, the toast, the add-tile prefab and the add-item panel.
 */
using System.Collections.Generic;
using DanielLochner.Assets.SimpleScrollSnap;
using HowTungTung;
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using static PRIBEVIA.Player.SceneKit;

namespace PRIBEVIA.Player
{
    /// <summary>
    /// The main scene as the editor would have saved it: built inactive, serialized fields set,
    /// buttons wired, then activated by the caller.
    /// </summary>
    public static class MainScene
    {
        /// <summary>
        /// The canvas width, which is larger than the menu's width.
        /// </summary>
        private const float Width = 1200;
        /// <summary>
        /// The menu panel's width. It is also used for the list-row and search-result prefabs, and
        /// as the x offset that pushes the panel out of view.
        /// </summary>
        private const float MenuWidth = 620;

        /// <summary>
        /// Returns the root inactive. Every field is set and every button is wired before anything
        /// is activated.
        /// </summary>
        public static GameObject Build()
        {
            GameObject root = new GameObject("Main");
            // Components added under an inactive object don't get Awake until it is activated.
            // Deactivating the root first means every field assigned below is already in place
            // when the scene's components start.
            root.SetActive(false);
            Node<CoreData>("CoreData", root.transform);
            // Every visible part of the scene hangs under this 1200 by 900 canvas node.
            Transform canvas = Node("Canvas", root.transform, true, Width, 900).transform;

            SearchBar searchBar = Node<SearchBar>("SearchBar", canvas);
            Set(searchBar, "searchInput", Node<TMP_InputField>("Input", searchBar.transform));

            // The handler's own object is the parent of all screens and overlays, so its transform
            // doubles as their container.
            ScreenHandler handler = Node<ScreenHandler>("Screens", canvas);
            Transform screens = handler.transform;

            // The screens are created with the third argument false, so they start inactive. The
            // menu below passes true.
            StartScreen start = Node<StartScreen>("StartScreen", screens, false);
            SignLanguageScreen signs = Node<SignLanguageScreen>("SignLanguageScreen", screens, false);
            MetacomScreen metacom = Node<MetacomScreen>("MetacomScreen", screens, false);
            VideoScreenSignLanguage signVideo = Node<VideoScreenSignLanguage>("VideoScreenSignLanguage", screens, false);
            VideoScreenMetacom metacomVideo = Node<VideoScreenMetacom>("VideoScreenMetacom", screens, false);
            VideoScreenAlphabet alphabet = Node<VideoScreenAlphabet>("VideoScreenAlphabet", screens, false);
            VideoScreenPMS pms = Node<VideoScreenPMS>("VideoScreenPMS", screens, false);
            MyListScreen myList = Node<MyListScreen>("MyListScreen", screens, false);
            PrintLayoutScreen print = Node<PrintLayoutScreen>("PrintLayoutScreen", screens, false);
            BasicScreen basics = Node<BasicScreen>("BasicScreen", screens, false);
            InformationScreen information = Node<InformationScreen>("InformationScreen", screens, false);
            // Active but slid out, as the menu starts in the scene: closed, yet its buttons are
            // found when the first screen refreshes their icons.
            MenuOverlayScreen menu = Node<MenuOverlayScreen>("Menu", screens, true, MenuWidth, 900);
            InfoOverlay info = Node<InfoOverlay>("InfoOverlay", screens, false);
            Set(info, "text", Text("Text", info.transform));
            // Of all the screens, only the start screen and the info overlay are handed to the
            // handler here.
            Set(handler, ("startScreen", start), ("infoOverlay", info));

            // The menu button sits on the canvas, outside the screens container, so it is created
            // apart from any screen.
            Button("MenuButton", canvas, "Menü", menu.OpenMenuButtonPressed);
            ToastMessage toast = Node<ToastMessage>("Toast", canvas);
            // The toast's CanvasGroup is added to the toast's own object. The same toast is later
            // handed to the licence entry on the information screen.
            Set(toast, ("canvasGroup", toast.gameObject.AddComponent<CanvasGroup>()), ("textObject", Text("Text", toast.transform)));

            // Every field initializer runs once in this constructor. As a result, each prefab
            // exists exactly once and is shared by every screen that references it.
            Prefabs prefabs = new Prefabs();
            // The search bar's GameObject is passed here and again to BuildPrint. Both screens'
            // searchBar fields therefore hold the same object.
            BuildStart(start, searchBar.gameObject);
            (ListOverlay lists, AddGestureItemMenu addItem) = BuildMenu(menu, handler, prefabs, signs, metacom, alphabet, pms, basics, information, myList, print);
            // BuildMenu has already run, so the lists and add-item panel exist. The sign screen
            // gets gesture cells, barrierFree false and the all-gestures tile. The Metacom call
            // below flips both flags and uses Metacom cells.
            BuildBrowsing(signs, handler, prefabs, prefabs.GestureCell, signVideo, false, true);
            BuildBrowsing(metacom, handler, prefabs, prefabs.MetacomCell, metacomVideo, true, false);
            // All four video screens get the same player, footer and filter layout. Only the
            // alphabet and PMS screens also get a wheel below.
            foreach (VideoScreen video in new VideoScreen[] { signVideo, metacomVideo, alphabet, pms })
            {
                BuildVideoScreen(video, handler, menu, lists);
            }
            BuildWheel(alphabet, prefabs);
            BuildWheel(pms, prefabs);
            // The list screen's grid opens signs in the sign-language video screen, so signVideo
            // is passed as its video target.
            BuildMyList(myList, handler, prefabs, menu, lists, addItem, signVideo);
            BuildPrint(print, handler, prefabs, addItem, searchBar.gameObject);
            Text("Text", basics.transform, "Grundlagen der Gebärdensprache");
            Back(basics.transform, handler);
            BuildInformation(information, handler, toast);
            // The root is returned inactive; activating it is the caller's step.
            return root;
        }

        /// <summary>
        /// The prefab assets the scene's fields point at.
        /// </summary>
        private class Prefabs
        {
            /// <summary>
            /// Both gesture prefabs are built from the same name but are separate objects. Only the
            /// second gets a selection toggle; it is the one the list screen's grid uses.
            /// </summary>
            public readonly GestureUIEntry GestureCell = GestureCellPrefab("GestureCell", false);
            public readonly GestureUIEntry SelectableGestureCell = GestureCellPrefab("GestureCell", true);
            public readonly CategoryUIEntry CategoryCell = CategoryCellPrefab();
            public readonly MetacomUIEntry MetacomCell = MetacomCellPrefab();
            public readonly GameObject ListEntry = ListEntryPrefab();
            public readonly AddItemResultEntry ResultItem = ResultItemPrefab();
            public readonly RectTransform WheelEntry = WheelEntryPrefab();
            public readonly AlphabetLetterUIEntry Letter = LetterPrefab();
            /// <summary>
            /// The add tile and the print item come from one factory. The flag picks a "+" button
            /// tile or a tile with picture, name and toggle fields.
            /// </summary>
            public readonly PrintLayoutItem AddTile = PrintItemPrefab("AddTile", true);
            public readonly PrintLayoutItem PrintItem = PrintItemPrefab("PrintItem", false);
        }

        /// <summary>
        /// The third argument false leaves the second Metacom image and the click overlay inactive
        /// in the prefab. All other parts start active.
        /// </summary>
        private static GestureUIEntry GestureCellPrefab(string name, bool selectable)
        {
            GameObject cell = Prefab(name);
            GestureUIEntry entry = cell.AddComponent<GestureUIEntry>();
            Set(entry,
                ("button", cell.AddComponent<Button>()),
                ("loaderSpinner", Node("Spinner", cell.transform)),
                ("title", Text("Title", cell.transform)),
                ("backgroundImage", Picture("Picture", cell.transform)),
                ("metacomImage", Picture("Metacom", cell.transform)),
                ("metacomImage2", Picture("Metacom2", cell.transform, false)),
                ("clickOverlay", Node("ClickOverlay", cell.transform, false)));
            // The selection toggle is added only for the selectable variant; the plain gesture
            // cell never has one.
            if (selectable)
            {
                Set(entry, "selectionToggle", Node<Toggle>("Select", cell.transform));
            }
            return entry;
        }

        /// <summary>
        /// A category cell has a single picture field, where the gesture cell has three image
        /// parts.
        /// </summary>
        private static CategoryUIEntry CategoryCellPrefab()
        {
            GameObject cell = Prefab("CategoryCell");
            CategoryUIEntry entry = cell.AddComponent<CategoryUIEntry>();
            Set(entry,
                ("button", cell.AddComponent<Button>()),
                ("loaderSpinner", Node("Spinner", cell.transform)),
                ("title", Text("Title", cell.transform)),
                ("categoryImage", Picture("Picture", cell.transform)));
            return entry;
        }

        /// <summary>
        /// Same layout as the category cell, but the picture goes into the metacomImage field.
        /// </summary>
        private static MetacomUIEntry MetacomCellPrefab()
        {
            GameObject cell = Prefab("MetacomCell");
            MetacomUIEntry entry = cell.AddComponent<MetacomUIEntry>();
            Set(entry,
                ("button", cell.AddComponent<Button>()),
                ("loaderSpinner", Node("Spinner", cell.transform)),
                ("title", Text("Title", cell.transform)),
                ("metacomImage", Picture("Metacom", cell.transform)));
            return entry;
        }

        /// <summary>
        /// A list's row: the delete button must come first, the label carries the TextButton.
        /// </summary>
        private static GameObject ListEntryPrefab()
        {
            // The row is MenuWidth wide and 80 high, so it spans the list overlay's full width.
            GameObject entry = Prefab("ListEntry", MenuWidth, 80);
            // Creating the delete button before the label makes it the first child. It starts
            // hidden.
            Button("Delete", entry.transform, "Löschen").gameObject.SetActive(false);
            // The TextButton is added at run time and given an event object of its own to carry
            // its click listeners.
            Text("Label", entry.transform).gameObject.AddComponent<TextButton>().onClick = new UnityEvent();
            return entry;
        }

        private static AddItemResultEntry ResultItemPrefab()
        {
            // Carries the same visual fields as the gesture cell, plus a zoom button and a
            // right-hand name text. It is MenuWidth by 100 in size.
            GameObject item = Prefab("ResultItem", MenuWidth, 100);
            AddItemResultEntry entry = item.AddComponent<AddItemResultEntry>();
            Set(entry,
                ("button", item.AddComponent<Button>()),
                ("loaderSpinner", Node("Spinner", item.transform)),
                ("title", Text("Title", item.transform)),
                ("backgroundImage", Picture("Picture", item.transform)),
                ("metacomImage", Picture("Metacom", item.transform)),
                ("metacomImage2", Picture("Metacom2", item.transform, false)),
                ("clickOverlay", Node("ClickOverlay", item.transform, false)),
                ("zoomButton", Button("Zoom", item.transform, "Zoom")),
                ("rightTitle", Text("Name", item.transform)));
            return entry;
        }

        private static RectTransform WheelEntryPrefab()
        {
            // The RectTransform is returned because the video screens' scrollEntry field is set to
            // this prefab's transform.
            GameObject entry = Prefab("WheelEntry", 200, 80);
            Text("Text", entry.transform);
            return (RectTransform)entry.transform;
        }

        private static AlphabetLetterUIEntry LetterPrefab()
        {
            // The Button and Text are added before AlphabetLetterUIEntry. The entry is the
            // component the selector's letterPrefab field then holds.
            GameObject letter = Prefab("Letter", 40, 40);
            letter.AddComponent<Button>();
            Text("Text", letter.transform);
            return letter.AddComponent<AlphabetLetterUIEntry>();
        }

        private static PrintLayoutItem PrintItemPrefab(string name, bool addTile)
        {
            GameObject tile = Prefab(name);
            PrintLayoutItem item = tile.AddComponent<PrintLayoutItem>();
            // The add tile sets no PrintLayoutItem fields at all. It is only a Button with a "+"
            // label.
            if (addTile)
            {
                tile.AddComponent<Button>();
                Text("Label", tile.transform, "+");
            }
            else
            {
                Set(item,
                    ("picture", Picture("Picture", tile.transform)),
                    ("nameText", Text("Name", tile.transform)),
                    ("selectionToggle", Node<Toggle>("Select", tile.transform)));
            }
            return item;
        }

        /// <summary>
        /// Back buttons made with this helper go through the ScreenHandler's history. The browsing
        /// and print screens instead wire their own GoBack.
        /// </summary>
        private static void Back(Transform parent, ScreenHandler handler)
        {
            Button("Back", parent, "Zurück", handler.GoBack);
        }

        private static void BuildStart(StartScreen start, GameObject searchBar)
        {
            Button("SignButton", start.transform, "Gebärden", start.OnSignPressed);
            Button("MetacomButton", start.transform, "METACOM Symbole", start.OnMetacomPressed);
            // The start screen gets its own content loader, and the hidden data-loader panel
            // reports its progress and messages.
            AddressablesRemoteLoader loader = Node<AddressablesRemoteLoader>("ContentLoader", start.transform);
            DataLoaderPanel panel = Node<DataLoaderPanel>("DataLoader", start.transform, false);
            Set(panel,
                ("remoteLoader", loader),
                ("progressText", Text("Progress", panel.transform)),
                ("messageText", Text("Message", panel.transform)));
            // Both fields are set after the panel's own fields, so everything the start screen
            // points at is already wired.
            Set(start, ("dataLoader", panel), ("searchBar", searchBar));
        }

        /// <summary>
        /// All three toggles share one "Filters" parent. BuildBrowsing reaches that node through
        /// all.transform.parent. The browsing screens pass false so the row starts hidden.
        /// </summary>
        private static (FilterToggleButton all, FilterToggleButton text, FilterToggleButton sign) Filters(Transform parent, bool active = true)
        {
            Transform filters = Node("Filters", parent, active).transform;
            return (Button<FilterToggleButton>("All", filters, "Alles"),
                    Button<FilterToggleButton>("Text", filters, "Nur Text"),
                    Button<FilterToggleButton>("Sign", filters, "Nur Gebärde"));
        }

        /// <summary>
        /// A grid view with its scroll area, zoom buttons and spinner; the grid sits under gridParent.
        /// </summary>
        private static T GridView<T>(T view, Transform gridParent, InfiniteCell cellPrefab, VideoScreen video, AlphabetSelector letters) where T : GestureScrollView
        {
            // The scroll area is 900 by 700 and sits under gridParent; the view's own buttons go
            // under view.transform.
            ScrollRect scroll = Node<ScrollRect>("Grid", gridParent, true, 900, 700);
            scroll.content = (RectTransform)Node("Content", scroll.transform).transform;
            // With both anchors at the top (y = 1) and x spanning 0 to 1, the content stretches to
            // the scroll area's width and grows downward from its top edge as cells are added.
            scroll.content.anchorMin = new Vector2(0, 1);
            scroll.content.anchorMax = new Vector2(1, 1);
            VerticalGridInfiniteScrollView grid = scroll.gameObject.AddComponent<VerticalGridInfiniteScrollView>();
            grid.scrollRect = scroll;
            grid.cellPrefab = cellPrefab;
            // video and letters may be null. The category grid passes neither, and the list
            // screen's grid has no letter selector.
            Set(view,
                ("infiniteScroll", grid),
                ("scrollView", scroll),
                ("videoScreen", video),
                ("loadingSpinner", Node("Spinner", view.transform, false)),
                ("onZoomPlusButton", Button("ZoomPlus", view.transform, "+")),
                ("onZoomMinusButton", Button("ZoomMinus", view.transform, "-")),
                ("alphabetSelector", letters));
            // Three font sizes, largest first. The zoom buttons above are set on the same view.
            view.FontSizes = new List<int> { 32, 28, 24 };
            return view;
        }

        private static AlphabetSelector Letters(Transform parent, Prefabs prefabs)
        {
            // A 40 by 900 strip that is its own letterParent, so the letters are created directly
            // under it.
            AlphabetSelector letters = Node<AlphabetSelector>("Letters", parent, true, 40, 900);
            // The unselected colour works out to about 0.612, 0.620, 0.612 in Unity's 0 to 1
            // range, a light grey. Selected letters are black.
            Set(letters,
                ("letterPrefab", prefabs.Letter),
                ("letterParent", letters.transform),
                ("selectedColor", Color.black),
                ("unselectedColor", new Color(156 / 255f, 158 / 255f, 156 / 255f)));
            return letters;
        }

        /// <summary>
        /// The sign-language and the Metacom screen: categories, and the signs of a category or of
        /// a search in a second grid beside them.
        /// </summary>
        private static void BuildBrowsing(ScreenBase screen, ScreenHandler handler, Prefabs prefabs, InfiniteCell signCell, VideoScreen video, bool barrierFree, bool allGesturesTile)
        {
            (FilterToggleButton all, FilterToggleButton text, FilterToggleButton sign) = Filters(screen.transform, false);
            // The sign view starts inactive while the categories stay active, so the screen opens
            // on its category grid. The letter selector lives inside the sign view.
            GestureScrollView signView = Node<GestureScrollView>("Signs", screen.transform, false);
            GridView(signView, signView.transform, signCell, video, Letters(signView.transform, prefabs));

            CategoryScrollView categories = Node<CategoryScrollView>("Categories", screen.transform);
            // Category grids open no video and have no letter selector, so both are null.
            GridView(categories, categories.transform, prefabs.CategoryCell, null, null);
            // filterButtonParent is the Filters node from the earlier call, reached through the
            // All toggle's parent. The header reads "METACOM Kategorien" when barrierFree is true
            // and "Kategorien" otherwise.
            Set(categories,
                ("barrierFree", barrierFree),
                ("filterButtonParent", all.transform.parent.gameObject),
                ("filterButtonAll", all),
                ("categoryPanel", categories.gameObject),
                ("gestureScrollView", signView),
                ("generalHeader", Text("Header", screen.transform, barrierFree ? "METACOM Kategorien" : "Kategorien").gameObject),
                ("singleHeaderText", Text("Title", screen.transform)),
                ("addAllGesturesCategory", allGesturesTile));
            // This back button calls the category view's GoBack, not the ScreenHandler's.
            Button("Back", screen.transform, "Zurück", categories.GoBack);

            // The field name depends on the flag. The Metacom call (true) sets categoryScrollView,
            // and the sign call (false) sets categoryGestureScrollView.
            Set(screen,
                ("filterButtonAll", all),
                ("filterButtonText", text),
                ("filterButtonGestureOnly", sign),
                ("gestureScrollView", signView),
                (barrierFree ? "categoryScrollView" : "categoryGestureScrollView", categories));
        }

        private static void BuildVideoScreen(VideoScreen screen, ScreenHandler handler, MenuOverlayScreen menu, ListOverlay lists)
        {
            Transform t = screen.transform;
            Back(t, handler);
            TextMeshProUGUI title = Text("Title", t);
            VideoPreviewSection preview = Node<VideoPreviewSection>("Preview", t, true, 600, 400);
            Set(preview, "image", preview.gameObject.AddComponent<Image>());
            // Clicking the preview image plays the current gesture, just like the Play button
            // below.
            preview.gameObject.AddComponent<Button>().onClick.AddPersistentListener(screen.PlayCurrentGesture);
            // The 600 by 400 output starts inactive and becomes the controls' screen field.
            GameObject output = Node("VideoOutput", t, false, 600, 400);
            Image metacomImage = Picture("Metacom", t);
            Image metacomImage2 = Picture("Metacom2", t, false);

            // The paused footer starts active and the playing footer starts inactive. The screen
            // receives both as its rightFooterPaused and rightFooterPlayed fields.
            Transform paused = Node("FooterPaused", t).transform;
            // The Play button is wired to the screen and is also handed to the controls as their
            // playButton.
            Button play = Button("Play", paused, "Abspielen", screen.PlayCurrentGesture);
            FilterToggleButton speed = Button<FilterToggleButton>("Speed", paused, "Langsam");
            FilterToggleButton volume = Button<FilterToggleButton>("Sound", paused, "Ton");
            Button zoom = Button("Zoom", paused, "Zoom");
            Button copy = Button("Copy", paused, "Kopieren");
            Button("AddToList", paused, "Zur Liste hinzufügen", screen.OnAddToListButton);

            // The player, audio source, controls and loader all sit on one object, and the loader
            // receives the same player and audio as the controls.
            GameObject videoObject = Node("Video", t);
            VideoPlayer player = videoObject.AddComponent<VideoPlayer>();
            AudioSource audio = videoObject.AddComponent<AudioSource>();
            VideoPlayerControls controls = videoObject.AddComponent<VideoPlayerControls>();
            VideoLoader loader = videoObject.AddComponent<VideoLoader>();
            Transform playing = Node("FooterPlaying", t, false).transform;
            // Pause and stop are created inside the Set call. This works because the controls
            // component already exists when its methods are bound.
            Set(controls,
                ("videoPlayer", player),
                ("audioSource", audio),
                ("playButton", play),
                ("pauseButton", Button("Pause", playing, "Pause", controls.Pause)),
                ("stopButton", Button("Stop", playing, "Stopp", controls.Stop)),
                ("screen", output));
            Set(loader, ("videoPlayer", player), ("audioSource", audio), ("controls", controls));

            // The screen's videoPlayer field takes the VideoLoader, not the VideoPlayer. The Copy
            // button goes into downloadButton.
            Set(screen,
                ("listOverlay", lists),
                ("videoPlayer", loader),
                ("menuScreen", menu),
                ("metacomImage", metacomImage),
                ("metacomImage2", metacomImage2),
                ("previewImage", preview),
                ("rightFooterPaused", paused.gameObject),
                ("rightFooterPlayed", playing.gameObject),
                ("speedToggle", speed),
                ("volumeToggle", volume),
                ("title", title.gameObject),
                ("zoomButton", zoom),
                ("downloadButton", copy));
            (FilterToggleButton all, FilterToggleButton text, FilterToggleButton sign) = Filters(t);
            // These filters use the default, so they start active, unlike the browsing screens'
            // filters.
            Set(screen, ("filterButtonAll", all), ("filterButtonText", text), ("filterButtonGestureOnly", sign));
        }

        /// <summary>
        /// The alphabet or PMS wheel: one entry per sign under the wheel's content.
        /// </summary>
        private static void BuildWheel(VideoScreen screen, Prefabs prefabs)
        {
            // The wheel and its content are both 200 by 600.
            SimpleScrollSnap wheel = Node<SimpleScrollSnap>("Wheel", screen.transform, true, 200, 600);
            RectTransform content = (RectTransform)Node("Content", wheel.transform, true, 200, 600).transform;
            // The wheel's Content and the screen's scrollContentParent are the same RectTransform,
            // so entries the screen creates land inside the wheel.
            wheel.Content = content;
            Set(screen,
                ("scrollWheel", wheel),
                ("scrollEntry", prefabs.WheelEntry),
                ("scrollContentParent", content),
                ("noLoadSprite", Icon("no_load")));
        }

        private static (ListOverlay, AddGestureItemMenu) BuildMenu(MenuOverlayScreen menu, ScreenHandler handler, Prefabs prefabs, SignLanguageScreen signs, MetacomScreen metacom,
            VideoScreenAlphabet alphabet, VideoScreenPMS pms, BasicScreen basics, InformationScreen information, MyListScreen myList, PrintLayoutScreen print)
        {
            // The background starts inactive and becomes the menu's bgImage.
            Image background = Picture("Background", menu.transform, false);
            RectTransform panel = (RectTransform)Node("Panel", menu.transform, true, MenuWidth, 900).transform;
            // The panel is moved right by its own width (620), which puts it outside the menu's
            // area. This is the closed position, and the panel becomes the menu's slidePanel.
            panel.anchoredPosition = new Vector2(MenuWidth, 0);

            // Navigation, lists and add-item are siblings under the panel, each filling it.
            NavigationMenuContent navigation = Node<NavigationMenuContent>("Navigation", panel, true, MenuWidth, 900);
            RectTransform navigationRect = (RectTransform)navigation.transform;
            ListOverlay lists = Node<ListOverlay>("Lists", panel, true, MenuWidth, 900);
            AddGestureItemMenu addItem = Node<AddGestureItemMenu>("AddItem", panel, true, MenuWidth, 900);

            // The local MenuButton fills this list, and it becomes the navigation's menuButtons.
            List<NavigationMenuContent.MenuButtonIcon> icons = new List<NavigationMenuContent.MenuButtonIcon>();
            // The icon sprites are named after the button. For example, "Signs" loads "Signs_icon"
            // and "Signs_icon_active".
            void MenuButton(string name, string label, ScreenBase screen, params UnityAction[] calls)
            {
                Button button = Button(name, navigation.transform, label, calls);
                // Every call below passes a screen, so each of them adds an icon entry.
                if (screen != null)
                {
                    icons.Add(new NavigationMenuContent.MenuButtonIcon
                    {
                        image = Picture("Icon", button.transform),
                        inactiveSprite = Icon(name + "_icon"),
                        activeSprite = Icon(name + "_icon_active"),
                        associatedScreens = new List<ScreenBase> { screen }
                    });
                }
            }
            // Each screen button first runs the navigation's handler and then closes the menu, in
            // that order.
            MenuButton("Signs", "Gebärden", signs, navigation.OnSignButtonPressed, menu.CloseMenu);
            MenuButton("Metacom", "METACOM", metacom, navigation.OnMetacomButtonPressed, menu.CloseMenu);
            MenuButton("Alphabet", "Fingeralphabet", alphabet, navigation.OnAlphabetButtonPressed, menu.CloseMenu);
            MenuButton("PMS", "PMS", pms, navigation.OnPMSButtonPressed, menu.CloseMenu);
            MenuButton("Basics", "Grundlagen", basics, navigation.OnBasicsButtonPressed, menu.CloseMenu);
            MenuButton("Information", "Informationen", information, navigation.OnInformationButtonPressed, menu.CloseMenu);
            // The list buttons don't close the menu. They set the list type, then switch the menu
            // to its list overlay; the enums are passed as ints.
            MenuButton("MyLists", "Eigene Listen", myList, () => lists.SetType((int)ListOverlay.ListOverlayType.GestureList), () => menu.ShowContent((int)MenuOverlayContent.ContentType.ListOverlay));
            MenuButton("PrintLayouts", "Druckvorlagen", print, () => lists.SetType((int)ListOverlay.ListOverlayType.PrintLayout), () => menu.ShowContent((int)MenuOverlayContent.ContentType.ListOverlay));
            Button("Close", navigation.transform, "Schließen", menu.OnBackButtonPushed);
            // navigationRect is also the defaultMenuOverlay of the lists and the add-item panel.
            Set(navigation, ("defaultMenuOverlay", navigationRect), ("menuButtons", icons));

            RectTransform listsRect = (RectTransform)lists.transform;
            Button("Back", listsRect, "Zurück", lists.GoBack);
            Button("NewList", listsRect, "Neue Liste", lists.ShowAddListMenu);
            Button("DeleteLists", listsRect, "Listen löschen", lists.ToggleDeletionButtons);
            // List-row prefabs are created under this node.
            RectTransform entries = (RectTransform)Node("Entries", listsRect).transform;
            // The add-list form is a sibling under the panel, not a child of the lists overlay.
            RectTransform newListRect = (RectTransform)Node("AddList", panel, true, MenuWidth, 900).transform;
            TMP_InputField nameInput = Node<TMP_InputField>("Name", newListRect);
            // The lambda passes the input field itself, not its text, when the list is confirmed.
            Button("Confirm", newListRect, "Hinzufügen", () => lists.NewListAdded(nameInput));
            Button("Back", newListRect, "Zurück", lists.BackFromAddList);
            Set(lists,
                ("defaultMenuOverlay", navigationRect),
                ("listEntryButtonPrefab", prefabs.ListEntry),
                ("myListScreen", myList),
                ("printLayoutScreen", print),
                ("myListMenuOverlay", listsRect),
                ("addListMenuOverlay", newListRect),
                ("listEntryContentParent", entries),
                ("titleIcon", Picture("TitleIcon", listsRect)),
                ("titleText", Text("Title", listsRect)),
                ("gestureListIcon", Icon("gesture_list_icon")),
                ("printLayoutListIcon", Icon("print_layout_icon")));

            // This back button and the navigation's Close button both call the menu's
            // OnBackButtonPushed.
            Button("Back", addItem.transform, "Zurück", menu.OnBackButtonPushed);
            Set(addItem,
                ("defaultMenuOverlay", navigationRect),
                ("searchInput", Node<TMP_InputField>("Search", addItem.transform)),
                ("resultItemPrefab", prefabs.ResultItem),
                ("layoutContent", (RectTransform)Node("Results", addItem.transform).transform),
                ("pagePreviousButton", Button("Previous", addItem.transform, "<")),
                ("pageNextButton", Button("Next", addItem.transform, ">")),
                ("pageInfoText", Text("Page", addItem.transform)));

            // The menu's contents are listed in a fixed order: navigation, lists, add-item.
            Set(menu,
                ("bgImage", background),
                ("menuContents", new List<MenuOverlayContent> { navigation, lists, addItem }),
                ("myListOverlay", lists),
                ("slidePanel", panel));
            // Both are returned for the video, list and print screens, which reference them.
            return (lists, addItem);
        }

        private static void BuildMyList(MyListScreen screen, ScreenHandler handler, Prefabs prefabs, MenuOverlayScreen menu, ListOverlay lists, AddGestureItemMenu addItem, VideoScreen video)
        {
            Transform t = screen.transform;
            Back(t, handler);
            Button("OpenLists", t, "Listen", screen.OnOpenListButtonClicked);
            (FilterToggleButton all, FilterToggleButton text, FilterToggleButton sign) = Filters(t);
            GestureScrollView view = Node<GestureScrollView>("Entries", t);
            // The grid uses the selectable cells and opens signs in the sign-language video
            // screen. It has no letter selector.
            GridView(view, view.transform, prefabs.SelectableGestureCell, video, null);
            // Turning off alphabetical order keeps the entries in the list's own order.
            view.OrderAlphabetically = false;
            // The delete-selection button starts hidden.
            Button delete = Button("Delete", t, "Auswahl löschen", screen.DeleteSelectedEntries);
            delete.gameObject.SetActive(false);
            // The add tile and the add-item panel are the same objects the print layouts use.
            Set(screen,
                ("filterButtonAll", all),
                ("filterButtonText", text),
                ("filterButtonGestureOnly", sign),
                ("gestureScrollView", view),
                ("menuOverlay", menu),
                ("listOverlay", lists),
                ("title", Text("Title", t)),
                ("deleteButton", delete),
                ("emptyAddItemPrefab", prefabs.AddTile),
                ("addItemPanel", addItem));
        }

        private static void BuildPrint(PrintLayoutScreen screen, ScreenHandler handler, Prefabs prefabs, AddGestureItemMenu addItem, GameObject searchBar)
        {
            Transform t = screen.transform;
            // The back button goes through the print screen's own GoBack.
            Button("Back", t, "Zurück", screen.GoBack);
            // Each layout is created inactive at 900 by 700. It gets its own hidden delete button,
            // a 900 by 600 items area and the shared add-item panel.
            PrintLayoutContent Layout(string name, PDFLayout.Type type, bool addAfterAdding)
            {
                PrintLayoutContent content = Node<PrintLayoutContent>(name, t, false, 900, 700);
                Button delete = Button("DeleteSelected", content.transform, "Auswahl löschen", screen.DeleteSelectedItems);
                delete.gameObject.SetActive(false);
                Set(content,
                    ("contentType", type),
                    ("itemPrefab", prefabs.PrintItem),
                    ("emptyItemPrefab", prefabs.AddTile),
                    ("titleInput", Node<TMP_InputField>("Title", content.transform)),
                    ("itemParent", (RectTransform)Node("Items", content.transform, true, 900, 600).transform),
                    ("addItemPanel", addItem),
                    ("addEmptyItemAfterAdding", addAfterAdding),
                    ("deleteButton", delete));
                return content;
            }
            // Poster and book both pass true for addEmptyItemAfterAdding.
            PrintLayoutContent poster = Layout("Poster", PDFLayout.Type.Poster, true);
            PrintLayoutContent book = Layout("Book", PDFLayout.Type.Book, true);

            // Only the layout choice starts visible; the format choice and print controls start
            // hidden.
            Transform layoutSelection = Node("LayoutSelection", t).transform;
            Button("Poster", layoutSelection, "Poster", () => screen.OnLayoutPressed(poster));
            Button("Book", layoutSelection, "Buch", () => screen.OnLayoutPressed(book));
            Transform formatSelection = Node("FormatSelection", t, false).transform;
            Button("Portrait", formatSelection, "Hochformat", screen.OnPortraitFormatPressed);
            Button("Landscape", formatSelection, "Querformat", screen.OnLandscapeFormatPressed);
            Transform controls = Node("PrintControls", t, false).transform;
            // The column buttons are created in the order 4, 3, 2, 1 inside the print controls.
            // The screen shares the start screen's search bar.
            Set(screen,
                ("title", Text("Title", t, "Druckvorlage")),
                ("layoutSelection", layoutSelection.gameObject),
                ("formatSelection", formatSelection.gameObject),
                ("posterLayout", poster),
                ("bookLayout", book),
                ("contentPrintControlGroup", controls.gameObject),
                ("filter4ItemsButton", Button<FilterToggleButton>("Columns4", controls, "4")),
                ("filter3ItemsButton", Button<FilterToggleButton>("Columns3", controls, "3")),
                ("filter2ItemsButton", Button<FilterToggleButton>("Columns2", controls, "2")),
                ("filter1ItemButton", Button<FilterToggleButton>("Columns1", controls, "1")),
                ("searchBar", searchBar));
            // Created after the Set, so the PDF button comes after the column buttons within the
            // controls.
            Button("CreatePDF", controls, "PDF erstellen", screen.CreatePDF);
        }

        private static void BuildInformation(InformationScreen screen, ScreenHandler handler, ToastMessage toast)
        {
            Transform t = screen.transform;
            Back(t, handler);
            Text("Text", t, "Informationen zur App");
            // The licence entry gets a key input and the canvas-level toast built in Build.
            LicenseKeyEntry licence = Node<LicenseKeyEntry>("Licence", t);
            Set(licence,
                ("keyInput", Node<TMP_InputField>("Key", licence.transform)),
                ("toastMessage", toast));
            Button("Activate", licence.transform, "Lizenz aktivieren", licence.OnActivatePressed);
        }
    }
}
