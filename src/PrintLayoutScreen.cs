/*
 * Turns a saved print layout list into a PDF through a step flow: choose poster or book, for
 * posters choose an orientation, then edit entries and column count and generate.
 * SetPrintLayoutListContent loads the list from PrintLayoutListsHandler and resets to the first
 * step; if the list already stores a type and orientation it restores them and jumps straight to
 * editing. Each layout and format choice is saved back with SetPrintLayout. selectedLayoutContent
 * is the state shared by the column buttons, deletion and PDF export, so a layout must be chosen
 * before they are used. Export runs as a coroutine guarded by inGeneratingPdf while an info
 * overlay is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HowTungTung;
using SixLabors.ImageSharp;
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
    /// <summary>
    /// Screen where users can create pdf-printable resources
    /// </summary>
    public class PrintLayoutScreen : ScreenBase
    {
        public PDFCreator PdfCreator;
        [SerializeField] private TMP_Text title;

        // Start Screen
        [SerializeField] private GameObject layoutSelection;
        [SerializeField] private GameObject formatSelection;
        [SerializeField] private PrintLayoutContent posterLayout;
        [SerializeField] private PrintLayoutContent bookLayout;

        [SerializeField] private GameObject contentPrintControlGroup;
        [SerializeField] private FilterToggleButton filter4ItemsButton;
        [SerializeField] private FilterToggleButton filter3ItemsButton;
        [SerializeField] private FilterToggleButton filter2ItemsButton;
        [SerializeField] private FilterToggleButton filter1ItemButton;

        [SerializeField] private GameObject searchBar;

        /// <summary>
        /// Set only by SetPrintLayoutListContent; the layout and format handlers read its listName,
        /// so a list must be loaded before those buttons are pressed.
        /// </summary>
        public PrintLayoutList CurrentList { get; private set; }
        /// <summary>
        /// Holds the title text from the first SetTitle call, so later calls append the list name
        /// to that text rather than to an already suffixed one, for example "Print" becoming "Print
        /// | Animals".
        /// </summary>
        private string defaultTitle = "";
        private bool InSelection = false;
        /// <summary>
        /// Blocks a second export while one is running; cleared when the export ends and when the
        /// screen is hidden.
        /// </summary>
        private bool inGeneratingPdf = false;

        // Runtime Variables
        private PrintLayoutContent selectedLayoutContent;
        protected override void Awake()
        {
            base.Awake();
            SetupFilterButtons();
        }

        /// <summary>
        /// The shared search bar is hidden while this screen's object is active and shown again
        /// when it is disabled.
        /// </summary>
        private void OnEnable()
        {
            searchBar.SetActive(false);
        }

        private void OnDisable()
        {
            searchBar.SetActive(true);
        }

        public override void OnGetVisible()
        {
            base.OnGetVisible();
            Singleton<CoreData>.Instance.ScreenHandler.InfoOverlay.Hide();
            SetTitle();
        }

        /// <summary>
        /// Stopping coroutines here means an export still waiting for the end of a frame does not
        /// resume after leaving, so the overlay and the guard flag are reset here instead of by the
        /// coroutine.
        /// </summary>
        public override void OnGetInvisible()
        {
            base.OnGetInvisible();
            StopAllCoroutines();
            Singleton<CoreData>.Instance.ScreenHandler.InfoOverlay.Hide();
            inGeneratingPdf = false;
        }

        /// <summary>
        /// Fills a layout from stored IDs in order, skipping IDs the gesture container does not
        /// have; for IDs [a, b] with b unknown only a is added. An empty tile is appended if the
        /// layout asks for one after adding, or if the list stored no IDs at all.
        /// </summary>
        private void InitEntries(PrintLayoutContent layoutContent, List<Pair<string, bool>> gestureIDs)
        {
            layoutContent.ResetContent(false);

            foreach (var pair in gestureIDs)
            {
                if (Singleton<CoreData>.Instance.GestureContainer.HasGesture(pair.First))
                    layoutContent.AddItem(Singleton<CoreData>.Instance.GestureContainer.GetGesture(pair.First), pair.Second);
            }

            if (layoutContent.AddEmptyItemAfterAdding || gestureIDs.Count == 0)
                layoutContent.AddEmptyItem();
        }
        /// <summary>
        /// The list name suffix is only added when a list is loaded; without one the title keeps
        /// its current text.
        /// </summary>
        private void SetTitle()
        {
            if (string.IsNullOrEmpty(defaultTitle))
                defaultTitle = title.text;

            if (CurrentList != null)
                title.text = defaultTitle + " | " + CurrentList.listName;
        }

        /// <summary>
        /// Returns to the layout selection step and clears both layouts and the selection, so a
        /// later column button or export needs a new layout choice first.
        /// </summary>
        public void ResetScreen()
        {
            layoutSelection.SetActive(true);
            formatSelection.SetActive(false);
            posterLayout.gameObject.SetActive(false);
            bookLayout.gameObject.SetActive(false);
            posterLayout.ResetContent();
            bookLayout.ResetContent();
            contentPrintControlGroup.SetActive(false);
            selectedLayoutContent = null;
            SetTitle();
            InSelection = false;
        }

        /// <summary>
        /// Adding The Functions for showing the correct column amount for gestures to the FilterButtons
        /// </summary>
        private void SetupFilterButtons()
        {
            // Filter Types Start
            filter4ItemsButton.onClick.AddListener(() =>
            {
                // selectedLayoutContent is read at click time, so each column button acts on
                // whichever layout is current and needs one to be chosen.
                selectedLayoutContent.SetColums(4);
            });

            filter3ItemsButton.onClick.AddListener(() =>
            {
                selectedLayoutContent.SetColums(3);
            });

            filter2ItemsButton.onClick.AddListener(() =>
            {
                selectedLayoutContent.SetColums(2);
            });

            filter1ItemButton.onClick.AddListener(() =>
            {
                selectedLayoutContent.SetColums(1);
            });
            // Filter Types End
        }

        /// <summary>
        /// Set Content based on Selection and Layout Orientation
        /// </summary>
        /// <param name="layoutContent"></param>
        public void OnLayoutPressed(PrintLayoutContent layoutContent)
        {
            // A freshly chosen layout starts with an empty title.
            selectedLayoutContent = layoutContent;
            selectedLayoutContent.SetTitle(string.Empty);
            // Books are always landscape and skip the format step, so the choice is saved and
            // editing starts at once.
            if (layoutContent.ContentType == PDFLayout.Type.Book)
            {
                selectedLayoutContent.SetFormat(PDFLayout.Orientation.Landscape);
                Singleton<CoreData>.Instance.PrintLayoutListsHandler.SetPrintLayout(CurrentList.listName, PDFLayout.Type.Book, PDFLayout.Orientation.Landscape);
                ShowSelection();
                return;
            }

            // Posters move on to format selection; their orientation is saved only when a format
            // button is pressed.
            if (layoutContent.ContentType == PDFLayout.Type.Poster)
            {
                layoutSelection.SetActive(false);
                formatSelection.SetActive(true);
            }
        }

        #region Buttons
        public void OnPortraitFormatPressed()
        {
            // Requires OnLayoutPressed to have set the layout; the chosen orientation is saved
            // under the current list name.
            selectedLayoutContent.SetFormat(PDFLayout.Orientation.Portrait);
            Singleton<CoreData>.Instance.PrintLayoutListsHandler.SetPrintLayout(CurrentList.listName, selectedLayoutContent.ContentType, PDFLayout.Orientation.Portrait);
            ShowSelection();
        }

        public void OnLandscapeFormatPressed()
        {
            selectedLayoutContent.SetFormat(PDFLayout.Orientation.Landscape);
            Singleton<CoreData>.Instance.PrintLayoutListsHandler.SetPrintLayout(CurrentList.listName, selectedLayoutContent.ContentType, PDFLayout.Orientation.Landscape);
            ShowSelection();
        }

        /// <summary>
        /// Enters the editing step by hiding both choice panels and showing the chosen layout and
        /// its print controls.
        /// </summary>
        private void ShowSelection()
        {
            layoutSelection.SetActive(false);
            formatSelection.SetActive(false);
            InSelection = true;
            selectedLayoutContent.gameObject.SetActive(true);
            contentPrintControlGroup.SetActive(true);
        }

        /// <summary>
        /// From format selection this goes back to layout selection; from any other step it leaves
        /// the screen through the screen handler.
        /// </summary>
        public void GoBack()
        {
            if (formatSelection.activeSelf)
            {
                layoutSelection.SetActive(true);
                formatSelection.SetActive(false);
            }
            else
                Singleton<CoreData>.Instance.ScreenHandler.GoBack();
        }

        /// <summary>
        /// This button functionality is also used for saving the PDF. I know this is long, but it has to be a courtine because we need to display a "whait until pdf is created" message.
        /// </summary>
        public void CreatePDF()
        {
            if (inGeneratingPdf)
            {
                Debug.LogWarning("Currently generating pdf, wait until finished");
                return;
            }

            // The guard is checked here and set inside the coroutine on its first step.
            StartCoroutine(CreatePDFCor());
        }

        private IEnumerator CreatePDFCor()
        {
            inGeneratingPdf = true;
            Singleton<CoreData>.Instance.ScreenHandler.InfoOverlay.Show("PDF wird erstellt" + Environment.NewLine + "Bitte warten");

            //otherwise the overlay wont get shown..
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // The waits stay before the try because C# does not allow yield return inside a try
            // block that has a catch clause.
            try
            {
                // Example name for a poster made on 5 March 2024 at 14:03:09:
                // PRIBEVIA_Poster_20240305140309.pdf.
                string pdfName = $"PRIBEVIA_{selectedLayoutContent.ContentType}_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                // Content is collected from the selected layout at export time, so it includes all
                // edits made up to the press.
                PDFContentObject pdfContent = selectedLayoutContent.GetPDFContent();
                Singleton<CoreData>.Instance.PDFCreator.CreatePDF(pdfName, pdfContent);
            }
            catch (Exception e)
            {
                Debug.LogError("PrintLayoutScreen: " + e.Message);
                Singleton<CoreData>.Instance.ScreenHandler.InfoOverlay.Hide();
                inGeneratingPdf = false;
            }

            // Runs after a successful export and also after the catch block, so the overlay is
            // hidden and the guard cleared either way.
            Singleton<CoreData>.Instance.ScreenHandler.InfoOverlay.Hide();
            inGeneratingPdf = false;
        }

        /// <summary>
        /// Delete Custom Content Inside Layout
        /// </summary>
        public void DeleteSelectedItems()
        {
            // Nothing happens until a layout has been chosen.
            if (selectedLayoutContent != null)
                selectedLayoutContent.DeleteSelectedEntries();
        }

        /// <summary>
        /// Setup a print layout list by loading a saved layout from the layout list container
        /// </summary>
        /// <param name="key">Key of the layout list to load</param>
        public void SetPrintLayoutListContent(string key)
        {
            // ResetScreen runs after the list is assigned, so the title it sets already carries
            // the new list name.
            CurrentList = Singleton<CoreData>.Instance.PrintLayoutListsHandler.GetGestureList(key);
            ResetScreen();

            if(CurrentList != null)
            {
                // Only a list that stores both type and orientation skips the choice steps and
                // loads its entries; any other list stays at layout selection.
                if(CurrentList.layoutType.HasValue && CurrentList.layoutOrientation.HasValue)
                {
                    selectedLayoutContent = CurrentList.layoutType == PDFLayout.Type.Poster ? posterLayout : CurrentList.layoutType == PDFLayout.Type.Book ? bookLayout : null;
                    selectedLayoutContent.SetFormat(CurrentList.layoutOrientation.Value);
                    // The stored title is restored here, unlike OnLayoutPressed, which clears it.
                    selectedLayoutContent.SetTitle(CurrentList.Title);
                    InitEntries(selectedLayoutContent, CurrentList.gestureIDs);
                    ShowSelection();
                }
            }
            else
                Debug.LogError("Current print layout list is null, this should not happen!");
        }
        #endregion
    }
}
