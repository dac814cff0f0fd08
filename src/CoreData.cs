using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Basic singleton object to manage global data and operations
    /// </summary>
    public class CoreData : Singleton<CoreData>
    {
        #region variables

        /// <summary>
        /// Each field stays null until its property below is first read, so code in this class
        /// should go through the properties rather than the fields.
        /// </summary>
        private GestureContainer gestureContainer;
        private CategoryContainer categoryContainer;

        private GestureListHandler<GestureList> gestureListsHandler;
        private PrintLayoutListHandler printLayoutListsHandler;

        private AddressablesHandler addressables;

        private DatabaseHandler database;

        private PDFCreator pdfCreator;

        private SearchHandler search;

        private ScreenHandler screenHandler;
        private ClipboardHelper clipboardHelper;
        private LicenseManager licenseManager;

        #endregion variables

        /// <summary>
        /// Basic Debug Option
        /// </summary>
        public bool LogLoadingErrors = true;

        /// <summary>
        /// Basic Debug Option
        /// </summary>
        public bool LogValidationErrors = true;

        #region core function pointers

        /// <summary>
        /// Collection of all Gestures
        /// </summary>
        public GestureContainer GestureContainer
        {
            get
            {
                if (gestureContainer == null)
                {
                    // Built on first access, so whatever this constructor does with its null
                    // argument happens then and not when the singleton starts.
                    gestureContainer = new GestureContainer(null);
                }
                return gestureContainer;
            }
        }

        /// <summary>
        /// Collection of all possible Categories
        /// </summary>
        public CategoryContainer CategoryContainer
        {
            get
            {
                if (categoryContainer == null)
                {
                    categoryContainer = new CategoryContainer();
                }
                return categoryContainer;
            }
        }

        /// <summary>
        /// Gestures lists are lists created by the user to store important gestures
        /// </summary>
        public GestureListHandler<GestureList> GestureListsHandler
        {
            get
            {
                if (gestureListsHandler == null)
                {
                    // PlayerPrefs key under which the names of all user gesture lists are stored.
                    // Changing it leaves previously saved lists unreachable.
                    const string k = "myGestureLists";
                    gestureListsHandler = new GestureListHandler<GestureList>(k);
                }
                return gestureListsHandler;
            }
        }

        /// <summary>
        /// Layout lists are list which hold a layout and a collection of gestures
        /// </summary>
        public PrintLayoutListHandler PrintLayoutListsHandler
        {
            get
            {
                if (printLayoutListsHandler == null)
                {
                    // Must differ from the gesture list key, or the two handlers would read and
                    // overwrite the same name collection.
                    const string k = "printLayoutLists";
                    printLayoutListsHandler = new PrintLayoutListHandler(k);
                }
                return printLayoutListsHandler;
            }
        }

        /// <summary>
        /// Addressables loader to a scene
        /// </summary>
        public AddressablesHandler Addressables
        {
            get
            {
                if (addressables == null)
                {
                    // A handler already in the scene is reused so every caller shares one asset
                    // cache and one set of pending loads. Only when none exists is a new one
                    // created under this object.
                    addressables = FindObjectOfType<AddressablesHandler>();
                    if (addressables == null)
                    {
                        var go = new GameObject("AddressablesHandler");
                        go.transform.SetParent(transform);
                        addressables = go.AddComponent<AddressablesHandler>();
                    }
                }
                return addressables;
            }
        }

        /// <summary>
        /// Json handler for local data
        /// </summary>
        public DatabaseHandler Database 
        {
            get 
            {
                if (database == null) 
                {
                    database = new DatabaseHandler();
                }
                return database;
            }
        }

        /// <summary>
        /// Create the print layout pdf
        /// </summary>
        public PDFCreator PDFCreator
        {
            get
            {
                if (pdfCreator == null)
                {
                    pdfCreator = new PDFCreator();
                }
                return pdfCreator;
            }
        }

        /// <summary>
        /// Handler to search gestures
        /// </summary>
        public SearchHandler Search
        {
            get
            {
                if (search == null)
                {
                    search = new SearchHandler();
                }
                return search;
            }
        }

        /// <summary>
        /// Handler to interact with screen
        /// </summary>
        public ScreenHandler ScreenHandler
        {
            get
            {
                if (screenHandler == null)
                {
                    // Only looked up, never created. If the scene has no ScreenHandler this
                    // returns null, and the lookup is repeated on every access until one appears.
                    screenHandler = FindObjectOfType<ScreenHandler>();
                }
                return screenHandler;
            }
        }

        /// <summary>
        /// Helper to interact with the clipboard
        /// </summary>
        public ClipboardHelper ClipboardHelper
        {
            get
            {
                if(clipboardHelper == null)
                {
                    clipboardHelper = new ClipboardHelper();
                }
                return clipboardHelper;
            }
        }

        /// <summary>
        /// Manager to interact with the license key of the user
        /// </summary>
        public LicenseManager LicenseManager
        {
            get
            {
                if(licenseManager == null)
                {
                    // Same rule as Addressables: reuse the scene instance if there is one,
                    // otherwise create one under this object.
                    licenseManager = FindObjectOfType<LicenseManager>();
                    if(licenseManager == null)
                    {
                        var go = new GameObject("LicenseManager");
                        go.transform.SetParent(transform);
                        licenseManager = go.AddComponent<LicenseManager>();
                    }
                }
                return licenseManager;
            }
        }

        #endregion core function pointers


    }
}
