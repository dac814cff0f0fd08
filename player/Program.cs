using System;
using System.IO;
using UnityEngine;

namespace PRIBEVIA.Player
{
    /// <summary>
    /// The player: sets the application paths, builds and starts the scene, then reads commands
    /// from standard input. Arguments: --data FOLDER (persistent data, default a folder in the
    /// user's data directory), --scene grid (the grid test scene instead of the main scene).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "sign-dictionary");
            string scene = "main";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
                else if (args[i] == "--scene")
                {
                    scene = args[i + 1];
                }
            }
            Shell shell = Start(data, scene);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string output = shell.Run(line);
                if (output == null)
                {
                    break;
                }
                Console.Out.Write(output.Length == 0 || output.EndsWith('\n') ? output : output + Environment.NewLine);
            }
            return 0;
        }

        /// <summary>
        /// Builds the scene, activates it and runs frames until the start has settled.
        /// </summary>
        public static Shell Start(string dataFolder, string scene = "main")
        {
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = dataFolder;
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            Application.isPlaying = true;
            GameObject root = scene == "grid" ? GridTestScene.Build() : MainScene.Build();
            root.SetActive(true);
            UnityEngine.Player.Settle();
            return new Shell(root);
        }
    }
}
