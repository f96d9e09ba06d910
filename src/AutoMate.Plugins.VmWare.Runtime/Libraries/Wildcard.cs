using System.Text.RegularExpressions;

namespace AutoMate.Plugins.VmWare.Runtime.Libraries
{
    public static class Wildcard
    {
        /// <summary>The anchored regular expression of a file mask: * is any run of characters, ? one character, the rest literal.</summary>
        public static string WildcardToRegex(string pattern)
        {
            // Escape first, so only the escaped \* and \? get replaced: "*.vmx" becomes
            // "^.*\.vmx$".
            return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }
    }
}
