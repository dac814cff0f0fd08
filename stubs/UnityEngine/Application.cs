// Stand-in for Unity's Application: the paths and play state that the player program sets.
namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "app-data");

        public static string streamingAssetsPath { get; set; } = System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");

        public static bool isPlaying { get; set; }
    }
}
