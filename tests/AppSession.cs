/*
 * Starts the player program for tests and drives it. Each constructor resets the player, sets
 * STANDIN_HOSTS so the content server address points at a local server (or clears it when
 * offline), starts the program on a data folder and gathers Debug log lines while it starts. The
 * local server is one python http.server process serving stubs/content on a free loopback port; it
 * is started on first need and killed when the test process exits. Warm pays for one online start
 * into a shared folder, then gives each test a copy of it without saved prefs. Every start and Run
 * fails the test on a logged exception. The warm folder, the server and the player's state are
 * static, so the assembly attribute runs tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PRIBEVIA.Player;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIBEVIA.Tests
{
    /// <summary>
    /// The app started by the player program on a fresh data folder, online against the content
    /// server stand-in or offline, and driven through the player's commands.
    /// </summary>
    public sealed class AppSession
    {
        /// <summary>
        /// Filled by the first Warm call; every later Warm copies this folder instead of starting
        /// from an empty one.
        /// </summary>
        private static string warmData;
        /// <summary>
        /// Server process and its port; both are set on the first online start and shared by every
        /// later session.
        /// </summary>
        private static Process server;
        private static int port;

        public string Data { get; }
        public Shell Shell { get; }
        public List<string> Log { get; } = new List<string>();

        private AppSession(string data, bool online, string scene, string server = null)
        {
            UnityEngine.Player.Reset();
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", online ? "https://content-server.example/=" + (server ?? "http://127.0.0.1:" + Server() + "/") : null);
            Data = data;
            // The handler is attached only during start-up, and the finally block detaches it even
            // when the start or the assert throws.
            Debug.Logged += Log.Add;
            try
            {
                Shell = Program.Start(data, scene);
                // Fails the session when any start-up log line begins with Exception:, even though
                // Program.Start returned normally.
                Assert.DoesNotContain(Log, line => line.StartsWith("Exception:"));
            }
            finally
            {
                Debug.Logged -= Log.Add;
            }
        }

        public static string NewFolder()
        {
            // A GUID name gives each call its own empty folder under the temp path.
            string folder = Path.Combine(Path.GetTempPath(), "pribevia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Online on a data folder that already holds the downloaded database and content, so the
        /// start needs no downloads.
        /// </summary>
        public static AppSession Warm()
        {
            // The first call makes a full online start into its own folder; only that folder is
            // kept, and the session object is dropped.
            if (warmData == null)
            {
                warmData = new AppSession(NewFolder(), true, "main").Data;
            }
            string data = NewFolder();
            // Copies every file except PlayerPrefs.json and keeps the relative layout, so the new
            // session has the downloaded data but no saved prefs.
            foreach (string file in Directory.GetFiles(warmData, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith("PlayerPrefs.json")))
            {
                string target = Path.Combine(data, Path.GetRelativePath(warmData, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return new AppSession(data, true, "main");
        }

        /// <summary>
        /// server: another content server's URL in place of the stand-in's.
        /// </summary>
        public static AppSession Start(string data, bool online, string scene = "main", string server = null)
        {
            return new AppSession(data, online, scene, server);
        }

        /// <summary>
        /// Runs a player command and records the log it causes.
        /// </summary>
        public string Run(string command)
        {
            // Log is never cleared, so the assert also sees lines from the start and from earlier
            // Runs.
            Debug.Logged += Log.Add;
            try
            {
                string output = Shell.Run(command);
                Assert.DoesNotContain(Log, line => line.StartsWith("Exception:"));
                // A command whose output contains either phrase fails the test here, so a tap on a
                // missing or hidden object cannot pass silently.
                Assert.DoesNotContain("not found:", output);
                Assert.DoesNotContain("not shown:", output);
                return output;
            }
            finally
            {
                Debug.Logged -= Log.Add;
            }
        }

        public string Screen => Shell.Screen();

        public T Get<T>(string path)
        {
            // Fails at once when the path finds no object.
            GameObject go = Shell.Find(path);
            Assert.NotNull(go);
            return go.GetComponent<T>();
        }

        /// <summary>
        /// The names shown by the cells of a grid's content, in order.
        /// </summary>
        public List<string> Cells(string contentPath)
        {
            // Skips inactive children, then reads the first TMP_Text of each remaining cell in
            // sibling order.
            return Shell.Find(contentPath).transform.Cast<Transform>()
                .Where(t => t.gameObject.activeInHierarchy)
                .Select(t => t.GetComponentInChildren<TMPro.TMP_Text>().text)
                .ToList();
        }

        public bool Shown(string path)
        {
            GameObject go = Shell.Find(path);
            // A missing object counts as not shown.
            return go != null && go.activeInHierarchy;
        }

        private static int Server()
        {
            if (server == null)
            {
                port = FreePort();
                string content = Path.Combine(RepositoryRoot(), "stubs", "content");
                // Serves the repository's stubs/content folder on loopback only, so python3 must
                // be found on the PATH.
                server = Process.Start(new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port} --directory \"{content}\"")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });
                AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
                // Tries to connect up to 100 times, 100 ms apart (about 10 s), until the server
                // accepts; the port is returned either way.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        using TcpClient client = new TcpClient("127.0.0.1", port);
                        break;
                    }
                    catch (SocketException)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            return port;
        }

        /// <summary>
        /// A port on this machine that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; stopping the listener releases it for the
            // caller.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        private static string RepositoryRoot()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the test binary's folder until it finds the one that holds App.sln.
            while (!File.Exists(Path.Combine(dir, "App.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }
}
