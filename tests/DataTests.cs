/*
 * Tests the data layer through the CoreData.Instance singleton left by the latest session start.
 * It checks how GestureContainer splits signs into normal, alphabet, PMS and held-back groups, how
 * CategoryContainer orders roots and finds children, and how DatabaseHandler.GetItems handles
 * lists of keys. It also checks how a Gesture is built from database rows, and how
 * AddressablesHandler shares one load and caches the result. The Gesture test builds its rows by
 * hand and needs no session.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace PRIBEVIA.Tests
{
    public class DataTests
    {
        private static string[] Ids(System.Collections.Generic.IEnumerable<Gesture> gestures)
        {
            return gestures.Select(g => g.GestureData.id).ToArray();
        }

        [Fact]
        public void GestureContainerSplitsTheSignsAndShowsFiveWithoutALicence()
        {
            AppSession.Warm();
            GestureContainer container = CoreData.Instance.GestureContainer;

            Assert.Equal(new[] { "hund", "katze", "mama", "mutter", "guten_morgen" }, Ids(container.NormalGestures));
            // Five main signs without a licence; vogel is not among the normal signs, yet
            // HasGesture finds it.
            Assert.Equal(5, container.MainGestures.Count);
            Assert.True(container.HasGesture("vogel"));
            Assert.Equal(new[] { "buchstabe_a", "buchstabe_b", "buchstabe_c" }, Ids(container.AlphabetGestures));
            Assert.Equal(new[] { "pms_ja", "pms_nein", "pms_bitte" }, Ids(container.PMSGestures));
            // geheim is held back: it is listed in Holdbacks but unknown to HasGesture.
            Assert.Equal(new[] { "geheim" }, Ids(container.Holdbacks));
            Assert.False(container.HasGesture("geheim"));
            Assert.Equal(new[] { "mama", "mutter" }, Ids(container.GetGesturesForCategory(container.GetGesture("mama").Category, false)));
        }

        [Fact]
        public void CategoryContainerSortsTheRootsByNameAndFindsDirectChildren()
        {
            AppSession.Warm();
            CategoryContainer categories = CoreData.Instance.CategoryContainer;

            // Roots sort by categoryName, Buchstaben and PMS included.
            Assert.Equal(new[] { "Alltag", "Buchstaben", "Essen", "Familie", "PMS", "Tiere" }, categories.RootCategories.Select(c => c.categoryName));
            DBCategory tiere = categories.RootCategories.Single(c => c.id == "tiere");
            Assert.Equal(new[] { "haustiere" }, categories.GetChildrenCategories(tiere).Select(c => c.id));
            // Haustiere, the only child of Tiere, yields an empty list rather than children of its
            // own.
            Assert.Empty(categories.GetChildrenCategories(categories.GetChildrenCategories(tiere)[0]));
        }

        [Fact]
        public void DatabaseGetItemsMatchesSeveralIdsOnceEach()
        {
            AppSession.Warm();
            DatabaseHandler database = CoreData.Instance.Database;

            // Three keys with katze twice give each match once; OrderBy is used because the result
            // order is not fixed.
            Assert.Equal(new[] { "hund", "katze" }, database.GetItems<DBData>(new[] { "katze", "hund", "katze" }, "id").Select(d => d.id).OrderBy(id => id));
            Assert.Equal(2, database.GetItems<DBData>(new[] { "katze", "hund", "katze" }, "id", false).Count());
            // Int keys on another column work the same: 2, 1, 2 gives rows 1 and 2.
            Assert.Equal(new[] { 1, 2 }, database.GetItems<DBCompositions>(new[] { 2, 1, 2 }, "compositionOrderNumber").Select(c => c.compositionOrderNumber).OrderBy(n => n));
            // An empty key list gives an empty result.
            Assert.Empty(database.GetItems<DBData>(new string[0], "id"));
        }

        [Fact]
        public void GestureKeepsSynonymsOnceSortsCompositionsAndReadsItsType()
        {
            // The self-link a to a and the repeated a to b are dropped, leaving only b.
            DBSynonyms[] synonyms = { new DBSynonyms { dbID = "a", dbID2 = "b" }, new DBSynonyms { dbID = "a", dbID2 = "a" }, new DBSynonyms { dbID = "a", dbID2 = "b" } };
            // Out of order and with a duplicate, these become x (order 1) and then y (order 2).
            DBCompositions[] parts = { new DBCompositions { dbDataID = "a", compositionID = "y", compositionOrderNumber = 2 }, new DBCompositions { dbDataID = "a", compositionID = "x", compositionOrderNumber = 1 }, new DBCompositions { dbDataID = "a", compositionID = "y", compositionOrderNumber = 2 } };

            Gesture gesture = new Gesture(new DBData { id = "a", type = "s" }, new DBCategory { id = "pms" }, synonyms, parts);

            Assert.Equal(new[] { "b" }, gesture.Synonyms);
            Assert.Equal(new[] { "x", "y" }, gesture.Compositions.Select(c => c.First));
            // s gives Sentence, C gives Complex and a missing type gives Default; the category id
            // pms makes the gesture PMS.
            Assert.Equal(GestureType.Sentence, gesture.Type);
            Assert.True(gesture.IsPMS);
            Assert.Equal(GestureType.Complex, new Gesture(new DBData { type = "C" }, new DBCategory(), synonyms, parts).Type);
            Assert.Equal(GestureType.Default, new Gesture(new DBData(), new DBCategory(), synonyms, parts).Type);
        }

        [Fact]
        public void AddressablesHandlerSharesOneLoadAndCachesAFailedOneAsNull()
        {
            AppSession.Warm();
            AddressablesHandler assets = CoreData.Instance.Addressables;
            Sprite first = null;
            Sprite second = null;
            // Both requests are made before Settle, so they get the same Sprite object.
            assets.LoadAsset<Sprite>("gut_img", s => first = s);
            assets.LoadAsset<Sprite>("gut_img", s => second = s);
            UnityEngine.Player.Settle();
            Assert.NotNull(first);
            Assert.Same(first, second);
            bool unknownAnswered = false;
            // An unknown key answers null at once, before any Settle.
            assets.LoadAsset<Sprite>("no_such_img", s => unknownAnswered = s == null);
            Assert.True(unknownAnswered);

            // Offline on an empty folder, gut_img cannot be fetched, so the callback gets null.
            // The next request also answers null at once, which shows the failure was cached.
            AppSession.Start(AppSession.NewFolder(), false);
            assets = CoreData.Instance.Addressables;
            bool failed = false;
            assets.LoadAsset<Sprite>("gut_img", s => failed = s == null);
            UnityEngine.Player.Settle();
            Assert.True(failed);
            bool answeredAtOnce = false;
            assets.LoadAsset<Sprite>("gut_img", s => answeredAtOnce = s == null);
            Assert.True(answeredAtOnce);
        }
    }
}
