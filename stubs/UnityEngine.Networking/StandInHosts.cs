// Stand-in for the device's name resolution: the STANDIN_HOSTS setting maps URL prefixes to this
// machine, as a hosts file would.
using System;

namespace UnityEngine.Networking
{
    internal static class StandInHosts
    {
        public const string Variable = "STANDIN_HOSTS";

        /// <summary>
        /// STANDIN_HOSTS is a comma-separated list of prefix=replacement pairs; the longest
        /// matching prefix wins. The setting is read on every call so that it can change at run
        /// time.
        /// </summary>
        public static string Map(string url)
        {
            string setting = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrEmpty(setting) || url == null)
            {
                return url;
            }
            string bestPrefix = null;
            string bestReplacement = null;
            foreach (string pair in setting.Split(','))
            {
                int separator = pair.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                string prefix = pair.Substring(0, separator).Trim();
                string replacement = pair.Substring(separator + 1).Trim();
                if (url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && (bestPrefix == null || prefix.Length > bestPrefix.Length))
                {
                    bestPrefix = prefix;
                    bestReplacement = replacement;
                }
            }
            return bestPrefix == null ? url : bestReplacement + url.Substring(bestPrefix.Length);
        }
    }
}
