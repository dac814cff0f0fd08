/*
 * Checks start-up behaviour. That covers the start screen buttons, downloading the database and
 * content on an online first start, and reusing the cache on a second start. It also covers
 * falling back to the bundled database when offline or when the server refuses requests. Sessions
 * start over chosen data folders, so a later start can reuse an earlier one's files. Assertions
 * read the session log, files in the folder and the gesture container.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PRIBEVIA.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// A content server that answers everything with 403 and an error page, except the
        /// database version when one is given.
        /// </summary>
        private static HttpListener ForbiddingServer(string version)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + AppSession.FreePort() + "/");
            listener.Start();
            Task.Run(() =>
            {
                // Serves one request at a time on a background task for as long as the listener is
                // listening.
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    // With a null version, every path gets 403. With a version, only paths ending
                    // in version.txt get 200 and the version text, so the database download itself
                    // is refused.
                    bool served = version != null && context.Request.Url.AbsolutePath.EndsWith("version.txt");
                    context.Response.StatusCode = served ? 200 : 403;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(served ? version : "<html><body>403 Forbidden</body></html>"));
                    context.Response.Close();
                }
            });
            return listener;
        }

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

            // An empty folder reports local version 0. The server offers 2, which is then written
            // to the version file.
            Assert.Contains(first.Log, l => l == "Local database version: 0; web database version: 2");
            Assert.True(File.Exists(Path.Combine(data, "signlanguagedb.db")));
            Assert.Equal("2", File.ReadAllText(Path.Combine(data, "signlanguagedbversion.txt")));
            Assert.Contains(first.Log, l => l.StartsWith("Addressables not cached, start Downloading"));
            // Progress is expected to pass through 50 %, and the loader panel is hidden at the
            // end.
            Assert.Contains("DataLoaderPanel.ShowProgress(): Lade Inhalte… 50 %", first.Log);
            Assert.False(first.Shown("StartScreen/DataLoader"));
            // vogel exists only in the downloaded database, and the offline tests expect it to be
            // absent.
            Assert.True(CoreData.Instance.GestureContainer.HasGesture("vogel"));

            first.Run("tap StartScreen/SignButton");
            Assert.Equal(new[] { "Alle Gebärden A-Z", "Alltag", "Familie", "Tiere" }, first.Cells("Categories/Grid/Content"));

            // On a second start over the same folder, the versions match and the content counts as
            // cached, so no download starts.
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

            // When nothing can be fetched, the bundled database is read from StreamingAssets.
            Assert.Contains(app.Log, l => l.EndsWith("/StreamingAssets/signlanguagedb.db"));
            Assert.False(CoreData.Instance.GestureContainer.HasGesture("vogel"));
            Assert.True(app.Shown("StartScreen/DataLoader"));
            Assert.Contains("Cannot connect to remote server", app.Get<TMPro.TMP_Text>("StartScreen/DataLoader/Message").text);

            app.Run("tap StartScreen/SignButton");
            Assert.Equal(new[] { "Alle Gebärden A-Z", "Alltag", "Familie", "Tiere" }, app.Cells("Categories/Grid/Content"));
        }

        [Fact]
        public void AContentLoadTriedAgainOnTheStartScreenKeepsTheShownImagesLoaded()
        {
            string data = AppSession.Warm().Data;
            // One cached picture is removed and there is no connection. The test expects two
            // failed content loads by the time the start screen is shown again.
            File.Delete(Path.Combine(data, "aa", "hund_zoom.png"));
            AppSession app = AppSession.Start(data, false);
            app.Run("tap StartScreen/SignButton");
            UnityEngine.Sprite shown = app.Get<UnityEngine.UI.Image>("Categories/Grid/Content/Tiere/Picture").sprite;

            app.Run("tap SignLanguageScreen/Back");
            Assert.Equal(2, app.Log.Count(l => l.EndsWith("content not loaded: Cannot connect to remote server")));
            // The shown sprite still loads and is the same object, so the second load attempt did
            // not unload images on screen.
            Assert.Same(shown, UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<UnityEngine.Sprite>(shown.name).Result);
        }

        [Fact]
        public void AForbiddenVersionOrDatabaseDownloadLeavesTheBundledDatabaseInUse()
        {
            foreach (string version in new[] { null, "2" })
            {
                HttpListener server = ForbiddingServer(version);
                string data = AppSession.NewFolder();
                AppSession app = AppSession.Start(data, true, server: server.Prefixes.Single());
                // The server is stopped once the session has started. The checks below use only
                // what the start left behind.
                server.Stop();

                Assert.Contains(app.Log, l => l.EndsWith("/StreamingAssets/signlanguagedb.db"));
                // No version file is written in either case.
                Assert.False(File.Exists(Path.Combine(data, "signlanguagedbversion.txt")));
                Assert.True(CoreData.Instance.GestureContainer.HasGesture("hund"));
                Assert.False(CoreData.Instance.GestureContainer.HasGesture("vogel"));
            }
        }
    }
}
