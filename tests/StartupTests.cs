using System.IO;
using System.Linq;
using Xunit;

namespace PRIBEVIA.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartScreenButtonsOpenTheSignLanguageAndTheMetacomScreen()
        {
            AppSession app = AppSession.Warm();
            Assert.Contains("StartScreen", app.Screen);
            Assert.Contains("\"Gebärden\"", app.Screen);

            app.Run("tap StartScreen/SignButton");
            Assert.True(app.Shown("SignLanguageScreen"));
            Assert.False(app.Shown("StartScreen"));

            app.Run("tap SignLanguageScreen/Back");
            app.Run("tap StartScreen/MetacomButton");
            Assert.True(app.Shown("MetacomScreen"));
        }

        [Fact]
        public void OnlineFirstStartDownloadsDatabaseAndContentAndASecondStartUsesTheCache()
        {
            string data = AppSession.NewFolder();
            AppSession first = AppSession.Start(data, true);

            Assert.Contains(first.Log, l => l == "Local database version: 0; web database version: 2");
            Assert.True(File.Exists(Path.Combine(data, "signlanguagedb.db")));
            Assert.Equal("2", File.ReadAllText(Path.Combine(data, "signlanguagedbversion.txt")));
            Assert.Contains(first.Log, l => l.StartsWith("Addressables not cached, start Downloading"));
            Assert.Contains("DataLoaderPanel.ShowProgress(): Lade Inhalte… 50 %", first.Log);
            Assert.False(first.Shown("StartScreen/DataLoader"));
            Assert.True(CoreData.Instance.GestureContainer.HasGesture("vogel"));

            first.Run("tap StartScreen/SignButton");
            Assert.Equal(new[] { "Alle Gebärden A-Z", "Alltag", "Familie", "Tiere" }, first.Cells("Categories/Grid/Content"));

            AppSession second = AppSession.Start(data, true);
            Assert.Contains(second.Log, l => l == "Local database version: 2; web database version: 2");
            Assert.Contains("Addressables cached locally!", second.Log);
            Assert.DoesNotContain(second.Log, l => l.StartsWith("Addressables not cached"));
            Assert.False(second.Shown("StartScreen/DataLoader"));
        }

        [Fact]
        public void OfflineFirstStartUsesTheBundledDatabaseAndSaysItCannotConnect()
        {
            AppSession app = AppSession.Start(AppSession.NewFolder(), false);

            Assert.Contains(app.Log, l => l.EndsWith("/StreamingAssets/signlanguagedb.db"));
            Assert.False(CoreData.Instance.GestureContainer.HasGesture("vogel"));
            Assert.True(app.Shown("StartScreen/DataLoader"));
            Assert.Contains("Cannot connect to remote server", app.Get<TMPro.TMP_Text>("StartScreen/DataLoader/Message").text);

            app.Run("tap StartScreen/SignButton");
            Assert.Equal(new[] { "Alle Gebärden A-Z", "Alltag", "Familie", "Tiere" }, app.Cells("Categories/Grid/Content"));
        }
    }
}
