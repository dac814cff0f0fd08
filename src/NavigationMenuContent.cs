/*
 * Main navigation panel of the menu overlay. Each button handler asks the screen handler to show
 * one screen, and RefreshUI restyles every configured button. A button shows its active sprite and
 * text color when any of its associated screens is active and enabled, and its inactive ones
 * otherwise.
 */
using System.Collections.Generic;
using TMPro;
using TenEyes;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
    /// <summary>
    /// Content of the Menu Overlay which is representing our main menu.
    /// </summary>
    public class NavigationMenuContent : MenuOverlayContent
    {
        [System.Serializable]
        public class MenuButtonIcon
        {
            public Image image;
            public Sprite inactiveSprite;
            public Sprite activeSprite;

            /// <summary>
            /// Channel values in the 0 to 255 range are divided by 255 because Unity colors use 0
            /// to 1. The inactive text is a light grey and the active text is black.
            /// </summary>
            [SerializeField] Color inactiveTextColor = new Color(156.0f / 255.0f, 158.0f / 255.0f, 156.0f / 255.0f);
            [SerializeField] Color activeTextColor = new Color(0, 0, 0);

            public List<ScreenBase> associatedScreens;
            private TMP_Text _btnText;
            private TMP_Text btnText
            {
                get
                {
                    // The label is looked up once among the children of the image's parent, on
                    // first use, and then cached.
                    if (_btnText == null)
                    {
                        _btnText = image.transform.parent.GetComponentInChildren<TMP_Text>();
                    }
                    return _btnText;
                }
            }

            public void RefreshIcon()
            {
                // An empty associatedScreens list leaves the button in its inactive look.
                bool highlight = false;
                foreach (var screen in associatedScreens)
                {
                    // any of the screens being active is enough to highlight the button
                    if (screen.isActiveAndEnabled)
                    {
                        highlight = true;
                    }
                }

                image.sprite = highlight ? activeSprite : inactiveSprite;
                btnText.color = highlight ? activeTextColor : inactiveTextColor;
            }
        }

        [SerializeField] private List<MenuButtonIcon> menuButtons = new List<MenuButtonIcon>();



        public override ContentType CType => ContentType.Navigation;

        public override void RefreshUI()
        {
            // Runs through every configured button, so each one's sprite and text color match the
            // screens active right now.
            foreach (var menuBtn in menuButtons)
            {
                menuBtn.RefreshIcon();
            }
        }

        public void OnSignButtonPressed()
        {
            // Each handler only asks the screen handler to show its screen. The button highlights
            // change only when RefreshUI is called.
            CoreData.Instance.ScreenHandler.ShowScreen<SignLanguageScreen>();
        }
        public void OnMetacomButtonPressed()
        {
            CoreData.Instance.ScreenHandler.ShowScreen<MetacomScreen>();
        }
        public void OnAlphabetButtonPressed()
        {
            CoreData.Instance.ScreenHandler.ShowScreen<VideoScreenAlphabet>();
        }
        public void OnPMSButtonPressed()
        {
            CoreData.Instance.ScreenHandler.ShowScreen<VideoScreenPMS>();
        }
        public void OnBasicsButtonPressed()
        {
            CoreData.Instance.ScreenHandler.ShowScreen<BasicScreen>();
        }
        public void OnInformationButtonPressed()
        {
            CoreData.Instance.ScreenHandler.ShowScreen<InformationScreen>();
        }
    }
}
