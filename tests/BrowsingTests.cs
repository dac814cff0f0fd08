using System.Collections.Generic;
using System.Linq;
using HowTungTung;
using TenEyes;
using UnityEngine;
using Xunit;
using Options = PRIBEVIA.SearchHandler.SearchOptions;

namespace PRIBEVIA.Tests
{
    public class BrowsingTests
    {
        /// <summary>
        /// Content objects whose children are the grid cells that Cells reads.
        /// </summary>
        private const string CategoryGrid = "Categories/Grid/Content";
        private const string SignGrid = "Signs/Grid/Content";

        [Fact]
        public void CategoriesOpenLevelByLevelAndBackWalksUpToTheStartScreen()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap StartScreen/SignButton");
            // The A-Z entry comes first; Buchstaben, Essen and PMS, which RootCategories holds
            // (see DataTests), are not listed here.
            Assert.Equal(new[] { "Alle Gebärden A-Z", "Alltag", "Familie", "Tiere" }, app.Cells(CategoryGrid));

            app.Run("tap " + CategoryGrid + "/Tiere");
            Assert.Equal(new[] { "Haustiere" }, app.Cells(CategoryGrid));
            // Haustiere has no child categories, so tapping it fills the sign grid and hides the
            // category panel.
            app.Run("tap " + CategoryGrid + "/Haustiere");
            Assert.Equal(new[] { "Hund", "Katze" }, app.Cells(SignGrid));
            Assert.False(app.Shown("SignLanguageScreen/Categories"));

            // Each Back goes up one level: Haustiere's signs, then Tiere's children, then the
            // roots, then the start screen.
            app.Run("tap SignLanguageScreen/Back");
            Assert.Equal(new[] { "Haustiere" }, app.Cells(CategoryGrid));
            app.Run("tap SignLanguageScreen/Back");
            Assert.Equal(new[] { "Alle Gebärden A-Z", "Alltag", "Familie", "Tiere" }, app.Cells(CategoryGrid));
            app.Run("tap SignLanguageScreen/Back");
            Assert.True(app.Shown("StartScreen"));
        }

        [Fact]
        public void ZoomButtonsChangeTheColumnsBetweenTwoAndFour()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap StartScreen/SignButton");
            VerticalGridInfiniteScrollView grid = app.Get<VerticalGridInfiniteScrollView>("Categories/Grid");
            // The grid starts with three columns.
            Assert.Equal(3, grid.columeCount);

            // ZoomPlus lowers the column count and is disabled at 2; ZoomMinus raises it and is
            // disabled at 4, which enables ZoomPlus again.
            app.Run("tap Categories/ZoomPlus");
            Assert.Equal(2, grid.columeCount);
            Assert.False(app.Get<UnityEngine.UI.Button>("Categories/ZoomPlus").interactable);

            app.Run("tap Categories/ZoomMinus");
            app.Run("tap Categories/ZoomMinus");
            Assert.Equal(4, grid.columeCount);
            Assert.False(app.Get<UnityEngine.UI.Button>("Categories/ZoomMinus").interactable);
            Assert.True(app.Get<UnityEngine.UI.Button>("Categories/ZoomPlus").interactable);
        }

        [Fact]
        public void FilterButtonsShowTitlesAndMetacomIconsOrHideThem()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap StartScreen/SignButton");
            app.Run("tap " + CategoryGrid + "/Tiere");
            app.Run("tap " + CategoryGrid + "/Haustiere");
            // Metacom child of the first cloned sign cell, used to check whether icons are shown.
            string metacom = SignGrid + "/GestureCell(Clone)[0]/Metacom";
            Assert.True(app.Shown(metacom));

            // Text keeps titles but hides icons; Sign hides both, so the cell texts read empty;
            // All brings both back.
            app.Run("tap Filters/Text");
            Assert.Equal(new[] { "Hund", "Katze" }, app.Cells(SignGrid));
            Assert.False(app.Shown(metacom));

            app.Run("tap Filters/Sign");
            Assert.Equal(new[] { "", "" }, app.Cells(SignGrid));
            Assert.False(app.Shown(metacom));

            app.Run("tap Filters/All");
            Assert.Equal(new[] { "Hund", "Katze" }, app.Cells(SignGrid));
            Assert.True(app.Shown(metacom));
        }

        [Fact]
        public void SearchShowsMatchingSignsOnTheSignLanguageScreenAndReopeningItShowsTheCategories()
        {
            AppSession app = AppSession.Warm();
            // Search starts from the Metacom screen, yet its results fill the sign grid of the
            // sign language screen.
            app.Run("tap StartScreen/MetacomButton");

            app.Run("type SearchBar/Input a");
            Assert.True(app.Shown("SignLanguageScreen/Signs"));
            // Mutter has no a in its name but matches through its synonym Mama; Hund and Guten
            // Morgen have no a.
            Assert.Equal(new[] { "Katze", "Mama", "Mutter" }, app.Cells("SignLanguageScreen/" + SignGrid));

            app.Run("type SearchBar/Input xyz");
            Assert.Empty(app.Cells("SignLanguageScreen/" + SignGrid));

            // Leaving for the Metacom screen and coming back through Signs replaces the search
            // results with the root categories.
            app.Run("tap MenuButton");
            app.Run("tap Navigation/Metacom");
            app.Run("tap MenuButton");
            app.Run("tap Navigation/Signs");
            Assert.Equal(new[] { "Alle Gebärden A-Z", "Alltag", "Familie", "Tiere" }, app.Cells("SignLanguageScreen/" + CategoryGrid));
        }

        [Fact]
        public void LetterTapJumpsToTheRowOfTheFirstSignFromThatLetterOn()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap StartScreen/SignButton");
            app.Run("tap " + CategoryGrid + "/Alle Gebärden A-Z");
            // All signs in name order: Guten Morgen, Hund, Katze, Mama, Mutter.
            Assert.Equal(new[] { "Guten Morgen", "Hund", "Katze", "Mama", "Mutter" }, app.Cells(SignGrid));
            // Two columns give the rows (Guten Morgen, Hund), (Katze, Mama) and (Mutter).
            app.Run("tap Signs/ZoomPlus");
            RectTransform content = app.Get<RectTransform>(SignGrid);
            float row = app.Get<VerticalGridInfiniteScrollView>("Signs/Grid").CurrentCellSize.y;

            app.Run("tap Signs/Letters/M");
            Assert.Equal(row, content.anchoredPosition.y);
            app.Run("tap Signs/Letters/A");
            Assert.Equal(0, content.anchoredPosition.y);
            app.Run("tap Signs/Letters/I");
            Assert.Equal(row, content.anchoredPosition.y);
        }

        [Fact]
        public void MenuOpensEachScreenAndHighlightsItsIcon()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap StartScreen/SignButton");
            // After each screen opens and the menu closes, reopening the menu must show that
            // entry's active icon, and no other active icon line in the screen dump.
            foreach ((string button, string screen) in new[] { ("Metacom", "MetacomScreen"), ("Alphabet", "VideoScreenAlphabet"), ("PMS", "VideoScreenPMS"), ("Basics", "BasicScreen"), ("Information", "InformationScreen") })
            {
                app.Run("tap MenuButton");
                app.Run("tap Navigation/" + button);
                Assert.True(app.Shown(screen));
                Assert.False(app.Shown("Menu"));
                app.Run("tap MenuButton");
                Assert.Contains("[picture " + button + "_icon_active]", app.Screen);
                Assert.Single(app.Screen.Split('\n'), l => l.Contains("_icon_active"));
            }
        }

        [Fact]
        public void MetacomScreenShowsMetacomCellsLeadingToTheMetacomVideoScreen()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap StartScreen/MetacomButton");
            app.Run("tap " + CategoryGrid + "/Familie");
            Assert.Equal(new[] { "Mama", "Mutter" }, app.Cells(SignGrid));
            Assert.Contains("[picture mama_mtc]", app.Screen);

            app.Run("tap " + SignGrid + "/Mama");
            Assert.True(app.Shown("VideoScreenMetacom"));
        }

        [Fact]
        public void GridTestSceneFillsThreeColumnsWithTheNormalSignsAndSwitchesToFour()
        {
            // Starts the grid test scene online on an empty folder instead of a warm one.
            AppSession app = AppSession.Start(AppSession.NewFolder(), true, "grid");
            InfiniteScrollViewTest test = app.Get<InfiniteScrollViewTest>("GridTest/GridTest");
            VerticalGridInfiniteScrollView grid = app.Get<VerticalGridInfiniteScrollView>("GridTest/Grid");
            // Cells follow the container's order of normal signs, not name order, so guten_morgen
            // comes last.
            Assert.Equal(new[] { "hund", "katze", "mama", "mutter", "guten_morgen" }, grid.cellList.Select(c => ((Gesture)c.CellData.data).GestureData.id));
            // With three columns, cell index 3 opens row 1, so it sits at x 0 and one row step of
            // 400 down.
            Assert.Equal(new Vector2(0, -400), grid.cellList[3].RectTransform.anchoredPosition);

            app.Run("tap LastCell");
            Assert.Equal(100, grid.scrollRect.content.anchoredPosition.y);

            app.Run("tap Columns4");
            // With four columns, cell 4 ends row 1 and cell 5 starts row 2; the screen dump counts
            // from 1.
            Assert.Contains("Cell(Clone) [column 4, row 1]", app.Screen);
            Assert.Contains("Cell(Clone) [column 1, row 2]", app.Screen);
            // A column count of 5 is not a key in the scene's table, so the lookup throws.
            Assert.Throws<KeyNotFoundException>(() => test.SetColumnCount(5));
        }

        [Fact]
        public void SearchFollowsItsOptionsAndSortsResultsNaturallyById()
        {
            // Only the data loaded by the warm start is used; the session object is not kept.
            AppSession.Warm();
            SearchHandler search = CoreData.Instance.Search;
            List<string> Ids(string term, Options options) => search.Search(term, options).Select(g => g.GestureData.id).ToList();

            // By default matching ignores case.
            Assert.Equal(new[] { "katze" }, Ids("KATZE", new Options()));
            Assert.Empty(Ids("KATZE", new Options(caseSens: true)));
            Assert.Equal(new[] { "katze" }, Ids("Katze", new Options(caseSens: true)));
            Assert.Equal(new[] { "mama", "mutter" }, Ids("mama", new Options()));
            // Without synonyms, mama finds only itself; with them, mutter joins.
            Assert.Equal(new[] { "mama" }, Ids("mama", new Options(includeSynonyms: false)));
            Assert.Empty(Ids("ja", new Options()));
            // ja exists only as a PMS sign, so it appears only with includePMS.
            Assert.Equal(new[] { "pms_ja" }, Ids("ja", new Options(includePMS: true)));
            // buchstabe_b and buchstabe_c stay out although their ids contain an a, so the match
            // is not made on the id.
            Assert.Equal(new[] { "buchstabe_a", "katze", "mama", "mutter" }, Ids("a", new Options(includeAlphabet: true)));
            // maxResults keeps the first two of katze, mama and mutter after sorting.
            Assert.Equal(new[] { "katze", "mama" }, Ids("a", new Options(maxResults: 2)));
            // The m inside Guten Morgen counts, and guten_morgen sorts first by id.
            Assert.Equal(new[] { "guten_morgen", "mama", "mutter" }, Ids("m", new Options()));
            Assert.Equal(new[] { "guten_morgen" }, Ids("o", new Options()));
        }

        [Fact]
        public void NaturalSortOrdersDigitRunsByValue()
        {
            // Digit runs compare by value and letters by case-blind order: 2 before 10, a2 before
            // a2b before a10, and B1 after every a id.
            string[] ids = { "10", "a10", "B1", "2", "a2b", "a2", "1" };
            Assert.Equal(new[] { "1", "2", "10", "a2", "a2b", "a10", "B1" }, ids.NaturalSortById(s => s));
        }
    }
}
