// Stand-in for the device's name resolution: the STANDIN_HOSTS setting maps URL prefixes to this
// machine, as a hosts file would.
using System;

namespace UnityEngine.Networking
{
    internal static class StandInHosts
    {
        /// <summary>
        /// STANDIN_HOSTS is a comma-separated list of prefix=replacement pairs; the first matching
        /// prefix is replaced. The setting is read on every call so that it can change at run time.
        /// </summary>
        public static string Map(string url)
        {
            string setting = Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "";
            foreach (string pair in setting.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=', 2);
                string prefix = parts[0].Trim();
                if (parts.Length == 2 && url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return parts[1].Trim() + url.Substring(prefix.Length);
                }
            }
            return url;
        }
    }
}
