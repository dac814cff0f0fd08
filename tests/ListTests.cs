/*
 * Covers user sign lists through the UI and through the GestureListHandler storage underneath:
 * creating, opening, filling and deleting entries and whole lists. UI tests start from WithList,
 * which creates a list with the given name. They then compare the list screen's tile labels with
 * the (id, zoom) pairs the handler stores. Handler tests build their own GestureListHandler over a
 * new persistent data folder. To simulate a restart, they construct a second handler over the same
 * folder or over a copied PlayerPrefs.json.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace PRIBEVIA.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Opens the lists page from the menu and creates one list. Later taps on Lists/Entries
        /// rely on that page still being shown.
        /// </summary>
        private static AppSession WithList(string name)
        {
            AppSession app = AppSession.Warm();
            app.Run("tap MenuButton");
            app.Run("tap Navigation/MyLists");
            app.Run("tap Lists/NewList");
            app.Run("type AddList/Name " + name);
            app.Run("tap AddList/Confirm");
            return app;
        }

        /// <summary>
        /// The list screen's tiles in the order they are laid out, row by row.
        /// </summary>
        private static List<string> Tiles(AppSession app)
        {
            // Anchored y grows upward in Unity UI, so sorting by descending y and then ascending x
            // gives reading order. For example, (0,-10) comes before (100,-10), which comes before
            // (0,-200).
            return app.Shell.Find("MyListScreen/Entries/Grid/Content").transform.Cast<Transform>()
                .Select(t => (RectTransform)t)
                .OrderBy(t => -t.anchoredPosition.y).ThenBy(t => t.anchoredPosition.x)
                .Select(t => t.GetComponentInChildren<TMPro.TMP_Text>().text)
                .ToList();
        }

        private static List<(string, bool)> Stored(GestureListHandler<GestureList> handler, string list)
        {
            // Turns the stored pairs into (id, zoom) tuples so assertions can compare them with
            // plain tuple arrays.
            return handler.GetGestureList(list).gestureIDs.Select(p => (p.First, p.Second)).ToList();
        }

        private static List<(string, bool)> Stored(string list) => Stored(CoreData.Instance.GestureListsHandler, list);

        /// <summary>
        /// Builds a gesture that carries only an id, with an empty category, synonyms and
        /// compositions. The handler tests need no more than that to store and match entries.
        /// </summary>
        private static Gesture Sign(string id) => new Gesture(new DBData { id = id }, new DBCategory(), new DBSynonyms[0], new DBCompositions[0]);

        private static void AddToSchule(params string[] ids)
        {
            foreach (string id in ids)
            {
                CoreData.Instance.GestureListsHandler.AddGestureToList("Schule", CoreData.Instance.GestureContainer.GetGesture(id), false);
            }
        }

        [Fact]
        public void ACreatedListOpensOnItsScreenAndIsStillThereAfterARestart()
        {
            AppSession app = WithList("Schule");
            Assert.Equal(new[] { "Schule" }, app.Cells("Lists/Entries"));

            app.Run("tap Lists/Entries/Schule/Label");
            Assert.True(app.Shown("MyListScreen"));
            Assert.Equal("Schule", app.Get<TMPro.TMP_Text>("MyListScreen/Title").text);
            // A new list shows only the add tile, labelled +.
            Assert.Equal(new[] { "+" }, Tiles(app));
            AddToSchule("katze");

            // Starts a second session over the same data folder. The list and its entry have to
            // come back from storage.
            AppSession again = AppSession.Start(app.Data, true);
            again.Run("tap MenuButton");
            again.Run("tap Navigation/MyLists");
            again.Run("tap Lists/Entries/Schule/Label");
            Assert.Equal(new[] { "Katze", "+" }, Tiles(again));
        }

        [Fact]
        public void AddToListOnASignsScreenAddsTheSignAndOpensTheList()
        {
            AppSession app = WithList("Schule");
            app.Run("tap MenuButton");
            app.Run("tap Navigation/Signs");
            app.Run("tap Categories/Grid/Content/Tiere");
            app.Run("tap Categories/Grid/Content/Haustiere");
            app.Run("tap Signs/Grid/Content/Hund");
            app.Run("tap VideoScreenSignLanguage/FooterPaused/AddToList");
            // Picking the list in the add-to-list dialog both stores the sign and opens the list
            // screen.
            app.Run("tap Lists/Entries/Schule/Label");

            Assert.True(app.Shown("MyListScreen"));
            Assert.Equal(new[] { ("hund", false) }, Stored("Schule"));
            Assert.Equal(new[] { "Hund", "+" }, Tiles(app));

            app.Run("tap MyListScreen/Filters/All");
            app.Run("tap MyListScreen/Entries/Grid/Content/Hund");
            app.Run("tap VideoScreenSignLanguage/Back");
            // Opening an entry and going back leaves the tiles unchanged. The list is not rebuilt
            // with duplicates on return.
            Assert.Equal(new[] { "Hund", "+" }, Tiles(app));

            app.Run("tap MyListScreen/Back");
            // Back from the list returns to the sign's video screen. Its add-to-list dialog also
            // offers deleting lists.
            app.Run("tap VideoScreenSignLanguage/FooterPaused/AddToList");
            app.Run("tap Lists/DeleteLists");
            app.Run("tap Lists/Entries/Schule/Delete");
            Assert.Empty(app.Cells("Lists/Entries"));
            Assert.False(CoreData.Instance.GestureListsHandler.ListExists("Schule"));
        }

        [Fact]
        public void TheAddTileSearchesWithPagingAndAddsPlainAndZoomedSigns()
        {
            AppSession app = WithList("Schule");
            app.Run("tap Lists/Entries/Schule/Label");
            app.Run("tap MyListScreen/Entries/Grid/Content/AddTile(Clone)");
            Assert.True(app.Shown("AddItem/Results"));
            // The page label reads first-last/total. With five signs and no query, everything fits
            // on one page, so both paging buttons are disabled.
            Assert.Equal("1-5/5", app.Get<TMPro.TMP_Text>("AddItem/Page").text);
            Assert.Contains("Previous [disabled]", app.Screen);
            Assert.Contains("Next [disabled]", app.Screen);

            app.Run("type AddItem/Search katze");
            Assert.Equal("1-1/1", app.Get<TMPro.TMP_Text>("AddItem/Page").text);
            app.Run("tap AddItem/Results/Katze");
            app.Run("tap MyListScreen/Entries/Grid/Content/AddTile(Clone)");
            app.Run("type AddItem/Search hund");
            // Tapping Zoom on a result adds the zoomed variant, which is stored with true. Entries
            // keep the order they were added in.
            app.Run("tap AddItem/Results/Hund/Zoom");

            Assert.Equal(new[] { ("katze", false), ("hund", true) }, Stored("Schule"));
            Assert.Equal(new[] { "Katze", "Hund", "+" }, Tiles(app));
        }

        [Fact]
        public void DeletingSelectedEntriesRemovesThemFromScreenAndStorage()
        {
            AppSession app = WithList("Schule");
            AddToSchule("hund", "katze", "mama");
            app.Run("tap Lists/Entries/Schule/Label");
            // The delete button stays hidden until an entry is selected, and it hides again after
            // deleting.
            Assert.False(app.Shown("MyListScreen/Delete"));

            app.Run("tap MyListScreen/Entries/Grid/Content/Hund/Select");
            app.Run("tap MyListScreen/Entries/Grid/Content/Mama/Select");
            Assert.True(app.Shown("MyListScreen/Delete"));
            app.Run("tap MyListScreen/Delete");

            Assert.Equal(new[] { "Katze", "+" }, Tiles(app));
            Assert.Equal(new[] { ("katze", false) }, Stored("Schule"));
            Assert.False(app.Shown("MyListScreen/Delete"));
        }

        [Fact]
        public void DeletingTheOpenListReturnsToTheStartScreenAndForgetsIt()
        {
            AppSession app = WithList("Schule");
            app.Run("tap Lists/Entries/Schule/Label");
            app.Run("tap MyListScreen/OpenLists");
            app.Run("tap Lists/DeleteLists");
            app.Run("tap Lists/Entries/Schule/Delete");

            Assert.True(app.Shown("StartScreen"));
            Assert.Empty(app.Cells("Lists/Entries"));
            Assert.False(CoreData.Instance.GestureListsHandler.ListExists("Schule"));
            // An empty string from PlayerPrefs shows that nothing is left under the list's name.
            Assert.Equal("", PlayerPrefs.GetString("Schule"));
        }

        [Fact]
        public void NewListNamesMustBeNonEmptyAndNewInTheirOwnCollectionOnly()
        {
            AppSession app = WithList("Schule");
            // An empty name and an existing name are both refused. The lists page shows again
            // without the dialog's Confirm button, and there is still only one list.
            foreach (string name in new[] { "", "Schule" })
            {
                app.Run("tap Lists/NewList");
                app.Run("type AddList/Name " + name);
                app.Run("tap AddList/Confirm");
                Assert.Contains("NewList", app.Screen);
                Assert.DoesNotContain("Confirm", app.Screen);
            }
            Assert.Equal(new[] { "Schule" }, app.Cells("Lists/Entries"));
            Assert.Equal(new[] { "Schule" }, CoreData.Instance.GestureListsHandler.GestureCollections);

            app.Run("tap Lists/Back");
            // Print layouts keep their own collection, so the same name can still be created
            // there.
            app.Run("tap Navigation/PrintLayouts");
            app.Run("tap Lists/NewList");
            app.Run("type AddList/Name Schule");
            app.Run("tap AddList/Confirm");
            Assert.Equal(new[] { "Schule" }, app.Cells("Lists/Entries"));
            Assert.Equal(new[] { "Schule" }, CoreData.Instance.PrintLayoutListsHandler.GestureCollections);
        }

        [Fact]
        public void HandlerCreatesMissingListsRemovesByIdAndZoomAndDropsRemovedLists()
        {
            Application.persistentDataPath = AppSession.NewFolder();
            GestureListHandler<GestureList> handler = new GestureListHandler<GestureList>("lists");

            handler.AddGestureToList("Schule", Sign("hund"), false);
            // The same id added plain and zoomed gives two entries in one list, which is created
            // on first use.
            handler.AddGestureToList("Schule", Sign("hund"), true);
            Assert.Equal(new[] { "Schule" }, handler.GestureCollections);
            handler.RemoveGestureFromList("Schule", Sign("hund"), true);
            // Removing an id that is not in the list changes nothing.
            handler.RemoveGestureFromList("Schule", Sign("katze"), false);
            GestureList list = handler.GetGestureList("Schule");
            Assert.True(list.ContainsID("hund", false));
            Assert.False(list.ContainsID("hund", true));
            // The zoomed entry was already removed, so removing it again leaves one entry.
            list.Remove("hund", true);
            Assert.Single(list.gestureIDs);

            handler.RemoveList("Schule");
            Assert.Empty(handler.GestureCollections);
            Assert.Equal("", PlayerPrefs.GetString("Schule"));

            // Reading a list that does not exist yields an empty list instead of failing.
            Assert.Empty(handler.GetGestureList("Sport").gestureIDs);
            handler.AddGestureToList("Sport", Sign("hund"), false);
            // A second handler over the same folder sees Sport and appends after the first
            // handler's entry.
            GestureListHandler<GestureList> restarted = new GestureListHandler<GestureList>("lists");
            restarted.AddGestureToList("Sport", Sign("katze"), false);
            Assert.Equal(new[] { ("hund", false), ("katze", false) }, Stored(restarted, "Sport"));
        }

        [Fact]
        public void AListSavedThroughOneHandlerIsReadByANewHandlerFromTheSameFile()
        {
            string first = AppSession.NewFolder();
            Application.persistentDataPath = first;
            new GestureListHandler<GestureList>("lists").AddGestureToList("Schule", Sign("hund"), true);

            Application.persistentDataPath = AppSession.NewFolder();
            // Only PlayerPrefs.json is copied into the new folder. The list therefore has to be
            // stored in that file.
            File.Copy(Path.Combine(first, "PlayerPrefs.json"), Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
            GestureListHandler<GestureList> handler = new GestureListHandler<GestureList>("lists");

            Assert.True(handler.ListExists("Schule"));
            Assert.Equal(new[] { ("hund", true) }, Stored(handler, "Schule"));
        }
    }
}
