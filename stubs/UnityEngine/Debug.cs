// Stand-in for Unity's Debug: the console is standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Stand-in only: every console line, for whoever wants to read the log.
        /// </summary>
        public static event Action<string> Logged;

        public static void Log(object message)
        {
            Write(Convert.ToString(message));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        private static void Write(string line)
        {
            Console.Out.WriteLine(line);
            Logged?.Invoke(line);
        }
    }
}
