using System.Collections.Generic;
using System.Linq;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Shows one screen at a time out of its child screens and keeps the history for GoBack.
    /// Overlay screens (the menu) are never the current screen; they open and close themselves.
    /// </summary>
    public class ScreenHandler : MonoBehaviour
    {
        [SerializeField] private ScreenBase startScreen;
        [SerializeField] private InfoOverlay infoOverlay;

        private readonly Stack<ScreenBase> history = new Stack<ScreenBase>();
        private List<ScreenBase> screens = new List<ScreenBase>();
        private ScreenBase currentScreen;

        /// <summary>
        /// True when the current screen was reached through GoBack.
        /// </summary>
        public bool LastGoBack { get; private set; }

        public InfoOverlay InfoOverlay => infoOverlay;

        private void Awake()
        {
            screens = GetComponentsInChildren<ScreenBase>(true).ToList();
        }

        private void Start()
        {
            ShowScreen(startScreen, false);
        }

        public void ShowScreen<T>() where T : ScreenBase
        {
            T screen = GetScreen<T>();
            if (screen == null)
            {
                Debug.LogError($"ScreenHandler.ShowScreen(): no screen of type {typeof(T).Name} found");
                return;
            }
            ShowScreen(screen, false);
        }

        /// <summary>
        /// With goBack the screen left is not put on the history.
        /// </summary>
        public void ShowScreen(ScreenBase screen, bool goBack)
        {
            if (screen == null)
            {
                Debug.LogError("ScreenHandler.ShowScreen(): no screen given");
                return;
            }
            if (screen is OverlayScreen)
            {
                Debug.LogError($"ScreenHandler.ShowScreen(): {screen.name} is an overlay and opens itself");
                return;
            }

            if (screen != currentScreen)
            {
                if (currentScreen != null)
                {
                    currentScreen.OnGetInvisible();
                    currentScreen.gameObject.SetActive(false);
                    if (!goBack)
                    {
                        history.Push(currentScreen);
                    }
                }

                LastGoBack = goBack;
                currentScreen = screen;
                screen.gameObject.SetActive(true);
                screen.OnGetVisible();
            }

            RefreshMenu();
        }

        public void GoBack()
        {
            if (history.Count == 0)
            {
                return;
            }
            ShowScreen(history.Pop(), true);
        }

        /// <summary>
        /// For an overlay type: whether the overlay is active.
        /// </summary>
        public bool IsOpen<T>() where T : ScreenBase
        {
            if (typeof(OverlayScreen).IsAssignableFrom(typeof(T)))
            {
                T overlay = GetScreen<T>();
                return overlay != null && overlay.gameObject.activeInHierarchy;
            }
            return currentScreen is T;
        }

        public T GetScreen<T>() where T : ScreenBase
        {
            return screens.OfType<T>().FirstOrDefault();
        }

        private void RefreshMenu()
        {
            MenuOverlayScreen menu = GetScreen<MenuOverlayScreen>();
            if (menu != null)
            {
                menu.RefreshUI();
            }
        }
    }
}
