/*
 * Hosts the menu overlay and switches which MenuOverlayContent is visible inside it. ShowContent
 * looks up the requested ContentType in a dictionary built on first use from menuContents, hides
 * every content and shows the chosen one. Opening activates the screen and background and shows
 * the navigation content before sliding in. Closing hides the background, runs the base slide-out
 * and then resets the list overlay's panels, so it starts from its default panel next time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIBEVIA;

namespace PRIBEVIA
{
    public class MenuOverlayScreen : OverlayScreen
    {
        [SerializeField] private Image bgImage;

        [SerializeField] private List<MenuOverlayContent> menuContents;
        [SerializeField] private ListOverlay myListOverlay;

        private Dictionary<MenuOverlayContent.ContentType, MenuOverlayContent> _menuContentDic;
        private Dictionary<MenuOverlayContent.ContentType, MenuOverlayContent> menuContentDic
        {
            get
            {
                // Built once, on first access. A second content with the same CType is logged, and
                // the first one is kept.
                if (_menuContentDic == null)
                {
                    _menuContentDic = new Dictionary<MenuOverlayContent.ContentType, MenuOverlayContent>();
                    foreach (var content in menuContents)
                    {
                        if (_menuContentDic.ContainsKey(content.CType))
                        {
                            Debug.LogError($"Cannot add multiple menu overlay contents of type {content.CType}");
                        }
                        else
                        {
                            _menuContentDic.Add(content.CType, content);
                        }
                    }
                }
                return _menuContentDic;
            }
        }

        public void CloseMenu()
        {
            StopAllCoroutines();
            StartCoroutine(SlideOutAnimation());
        }

        public void OpenMenuButtonPressed()
        {
            StopAllCoroutines();

            gameObject.SetActive(true);
            bgImage.gameObject.SetActive(true);
            // Navigation is the content shown whenever the menu is opened through this method.
            ShowContent((int)MenuOverlayContent.ContentType.Navigation);

            StartCoroutine(SlideInAnimation());
        }

        public void OnBackButtonPushed()
        {
            CloseMenu();
        }

        public void SlideOutMenuWithoutCallback()
        {
            StopAllCoroutines();
            StartCoroutine(SlideOutAnimation());
        }

        public override void OnGetVisible()
        {
            base.OnGetVisible();

            bgImage.gameObject.SetActive(true);
        }

        public override IEnumerator SlideOutAnimation()
        {
            bgImage.gameObject.SetActive(false);
            
            // The reset runs only after the base slide-out has finished; a slide-out stopped by
            // StopAllCoroutines skips it.
            yield return base.SlideOutAnimation();

            // reset overlay positions
            myListOverlay.ResetOverlays();
        }

        public void RefreshUI()
        {
            foreach (var menuContent in menuContents)
            {
                menuContent.RefreshUI();
            }
        }

        public void ShowContent(int type)
        {
            // Takes an int and checks it against the enum before the cast, so an undefined value
            // such as 5 is logged and nothing changes.
            if (!System.Enum.IsDefined(typeof(MenuOverlayContent.ContentType), type))
            {
                Debug.LogError($"Menu content type {type} is not defined, cannot show!");
                return;
            }

            var contentType = (MenuOverlayContent.ContentType)type;
            if (!menuContentDic.ContainsKey(contentType))
            {
                Debug.LogError($"Menu content type {contentType} is not in collection, cannot show!");
                return;
            }

            // Hides every content, including the one about to be shown, so only the chosen one
            // ends up at position zero.
            foreach (var content in menuContentDic.Values)
            {
                content.Hide();
            }

            menuContentDic[contentType].Show();
        }
    }
}
