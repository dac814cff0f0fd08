/*
 * Checks print layouts. A list opened from the print layouts page gets a layout type and, for
 * posters, an orientation. It is filled through the add tile and turned into a PDF that goes to
 * the share call. The produced file is opened with PdfPig to check pages, orientation and text. A
 * restarted session is checked for the restored layout, items, pictures and title. Lower-level
 * tests cover PrintLayoutListHandler storage and the cell arrangement returned by
 * PdfSharpPDFGenerator.Arrange.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NativeShareNamespace;
using TMPro;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PRIBEVIA.Tests
{
    public class PrintTests
    {
        private const string Screen = "PrintLayoutScreen/";

        /// <summary>
        /// When create is true, the list is first added through the dialog. Either way it is then
        /// opened, which leads to the layout screen.
        /// </summary>
        private static void OpenList(AppSession app, string name, bool create)
        {
            app.Run("tap MenuButton");
            app.Run("tap Navigation/PrintLayouts");
            if (create)
            {
                app.Run("tap Lists/NewList");
                app.Run("type AddList/Name " + name);
                app.Run("tap AddList/Confirm");
            }
            app.Run($"tap Lists/Entries/{name}/Label");
        }

        private static AppSession NewPoster(string orientation, params string[] results)
        {
            AppSession app = AppSession.Warm();
            OpenList(app, "Poster1", true);
            app.Run($"tap {Screen}LayoutSelection/Poster");
            app.Run($"tap {Screen}FormatSelection/{orientation}");
            // Each result is a path under AddItem/Results, so "Hund/Zoom" taps that result's zoom
            // button.
            AddSigns(app, "Poster", results);
            return app;
        }

        private static void AddSigns(AppSession app, string layout, params string[] results)
        {
            foreach (string result in results)
            {
                app.Run($"tap {Screen}{layout}/Items/AddTile(Clone)");
                // Each sign reopens the add dialog from the layout's add tile.
                app.Run("tap AddItem/Results/" + result);
            }
        }

        private static string[] StoredIDs(string list)
        {
            return CoreData.Instance.PrintLayoutListsHandler.GetGestureList(list).gestureIDs.Select(p => p.First).ToArray();
        }

        [Fact]
        public void PosterBecomesASharedLandscapePdfWithTitleAndNamesAndIsRestoredAfterARestart()
        {
            AppSession app = NewPoster("Landscape", "Hund/Zoom", "Katze", "Guten Morgen");
            app.Run($"tap {Screen}PrintControls/Columns2");
            app.Run($"type {Screen}Poster/Title Mein Übungsposter");
            DateTime before = DateTime.Now.AddSeconds(-1);
            app.Run($"tap {Screen}PrintControls/CreatePDF");

            string file = Assert.Single(NativeShare.LastSharedFiles);
            Assert.Equal(Path.Combine(app.Data, "PRIBEVIACache"), Path.GetDirectoryName(file));
            // The file name carries the creation time as yyyyMMddHHmmss. That format drops
            // fractions of a second, so the range check starts a second early.
            Match name = Regex.Match(Path.GetFileName(file), @"^PRIBEVIA_Poster_(\d{14})\.pdf$");
            Assert.True(name.Success, file);
            Assert.InRange(DateTime.ParseExact(name.Groups[1].Value, "yyyyMMddHHmmss", null), before, DateTime.Now);
            using (PdfDocument pdf = PdfDocument.Open(file))
            {
                Page page = Assert.Single(pdf.GetPages());
                Assert.True(page.Width > page.Height);
                Assert.All(new[] { "Mein Übungsposter", "Hund", "Katze", "Guten Morgen" }, text => Assert.Contains(text, page.Text));
            }
            // The info overlay is hidden once the PDF is done but keeps its last text.
            Assert.False(app.Shown("InfoOverlay"));
            Assert.StartsWith("PDF wird erstellt", app.Get<TMP_Text>("InfoOverlay/Text").text);

            AppSession again = AppSession.Start(app.Data, true);
            OpenList(again, "Poster1", false);
            // A list with a stored layout skips layout selection when it is reopened.
            Assert.False(again.Shown(Screen + "LayoutSelection"));
            Assert.Equal(new[] { "Hund", "Katze", "Guten Morgen", "+" }, again.Cells(Screen + "Poster/Items"));
            // The zoomed choice survives the restart, as the picture's sprite name shows.
            Assert.Equal("hund_zoom", again.Get<Image>(Screen + "Poster/Items/Hund/Picture").sprite.name);
            Assert.Equal("Mein Übungsposter", again.Get<TMP_InputField>(Screen + "Poster/Title").text);
            // Orientation is read back from the layout content, not just from the stored list.
            Assert.Equal(PDFLayout.Orientation.Landscape, again.Get<PrintLayoutContent>(Screen + "Poster").GetPDFContent().LayoutOrientation);
        }

        [Fact]
        public void BookSkipsTheOrientationAndMakesLandscapePagesOfOneRowEach()
        {
            AppSession app = AppSession.Warm();
            OpenList(app, "Buch1", true);
            app.Run($"tap {Screen}LayoutSelection/Book");
            // Book has no orientation step, yet its pages come out landscape.
            Assert.False(app.Shown(Screen + "FormatSelection"));
            AddSigns(app, "Book", "Hund", "Katze", "Mama");
            app.Run($"tap {Screen}PrintControls/Columns2");
            app.Run($"tap {Screen}PrintControls/CreatePDF");

            string file = Assert.Single(NativeShare.LastSharedFiles);
            Assert.Matches(@"PRIBEVIA_Book_\d{14}\.pdf$", file);
            using PdfDocument pdf = PdfDocument.Open(file);
            Page[] pages = pdf.GetPages().ToArray();
            // With two columns, three signs fill two rows, and a book puts each row on its own
            // page. Hund and Katze go on page one and Mama on page two.
            Assert.Equal(2, pages.Length);
            Assert.All(pages, page => Assert.True(page.Width > page.Height));
            Assert.Contains("Hund", pages[0].Text);
            Assert.Contains("Katze", pages[0].Text);
            Assert.DoesNotContain("Mama", pages[0].Text);
            Assert.Contains("Mama", pages[1].Text);
        }

        [Fact]
        public void DeletingASelectedItemRemovesItFromTheLayoutAndTheStoredList()
        {
            AppSession app = NewPoster("Portrait", "Hund", "Katze");
            Assert.False(app.Shown(Screen + "Poster/DeleteSelected"));
            Assert.Equal(new[] { "hund", "katze" }, StoredIDs("Poster1"));

            app.Run($"tap {Screen}Poster/Items/Hund/Select");
            app.Run($"tap {Screen}Poster/DeleteSelected");

            Assert.Equal(new[] { "Katze", "+" }, app.Cells(Screen + "Poster/Items"));
            Assert.Equal(new[] { "katze" }, StoredIDs("Poster1"));
            Assert.False(app.Shown(Screen + "Poster/DeleteSelected"));
        }

        [Fact]
        public void AFailedPdfIsLoggedHidesTheInfoOverlaySharesNothingAndAllowsAnotherTry()
        {
            AppSession app = NewPoster("Portrait", "Hund");
            string cache = Path.Combine(app.Data, "PRIBEVIACache");
            // A plain file where the cache folder should be makes PDF creation fail. Deleting that
            // file lets the retry share a PDF.
            File.WriteAllText(cache, "");
            app.Run($"tap {Screen}PrintControls/CreatePDF");

            Assert.Contains(app.Log, line => line.StartsWith("Error: PrintLayoutScreen: "));
            Assert.DoesNotContain(app.Log, line => line.StartsWith("NativeShare.Share()"));
            Assert.False(app.Shown("InfoOverlay"));

            File.Delete(cache);
            app.Run($"tap {Screen}PrintControls/CreatePDF");
            Assert.Contains(app.Log, line => line.StartsWith("NativeShare.Share()"));
        }

        [Fact]
        public void PrintLayoutListHandlerCreatesOverwritesAndStoresLayoutAndTitle()
        {
            Application.persistentDataPath = AppSession.NewFolder();
            PrintLayoutListHandler handler = new PrintLayoutListHandler("printLists");
            handler.SetPrintLayout("A", PDFLayout.Type.Poster, PDFLayout.Orientation.Portrait);
            // Setting a layout again overwrites both its type and its orientation.
            handler.SetPrintLayout("A", PDFLayout.Type.Book, PDFLayout.Orientation.Landscape);
            handler.SetTitle("A", "Titel");
            // SetTitle on an unknown name creates that list without a layout type.
            handler.SetTitle("B", "Zweiter");

            PrintLayoutListHandler reread = new PrintLayoutListHandler("printLists");
            Assert.Equal(new[] { "A", "B" }, reread.GestureCollections);
            PrintLayoutList a = reread.GetGestureList("A");
            Assert.Equal(PDFLayout.Type.Book, a.layoutType);
            Assert.Equal(PDFLayout.Orientation.Landscape, a.layoutOrientation);
            Assert.Equal("Titel", a.Title);
            Assert.Equal("Zweiter", reread.GetGestureList("B").Title);
            Assert.Null(reread.GetGestureList("B").layoutType);
        }

        [Fact]
        public void PosterRowsShareOnePageWhileABookTakesOneRowPerPageAndColumnsAreAtLeastOne()
        {
            // Each tuple is (page, row, column). With 3 items and 2 columns, a poster keeps item 3
            // on page 0, row 1. A book moves it to page 1, row 0.
            Assert.Equal(new[] { (0, 0, 0), (0, 0, 1), (0, 1, 0) }, PdfSharpPDFGenerator.Arrange(3, 2, PDFLayout.Type.Poster));
            Assert.Equal(new[] { (0, 0, 0), (0, 0, 1), (1, 0, 0) }, PdfSharpPDFGenerator.Arrange(3, 2, PDFLayout.Type.Book));
            // A column count of 0 or below acts as 1, so two items take two rows. In a book they
            // land on separate pages; on a poster they are rows 0 and 1 of one page.
            Assert.Equal(new[] { (0, 0, 0), (1, 0, 0) }, PdfSharpPDFGenerator.Arrange(2, 0, PDFLayout.Type.Book));
            Assert.Equal(new[] { (0, 0, 0), (0, 1, 0) }, PdfSharpPDFGenerator.Arrange(2, -3, PDFLayout.Type.Poster));
        }
    }
}
