// Stand-in for the platform's string table: the keys this library uses.
using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
    public static class StringCache
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            { "RUL_MSG_REQ01", "A selection is required in category {0}." },
            { "RUL_MSG_SUG_ADD", "Suggested options to add." },
            { "RUL_MSG_SUG_REM", "Suggested options to remove." },
        };

        /// <summary>The text of the key; an unknown key comes back as itself.</summary>
        public static string GetString(string key)
        {
            string text;
            return strings.TryGetValue(key, out text) ? text : key;
        }
    }
}
