// Stand-in for Tallenex.Mui.Localization, the maker's localisation library (not shipped).
// It has no string tables: GetString returns the key it is given.
namespace Tallenex.Mui
{
    public static class Localization
    {
        /// <summary>The language the texts are shown in (the installed package's language).</summary>
        public static string Language { get; set; } = "en";

        /// <summary>When true, the library would show keys and tracing; the stand-in only keeps the flag.</summary>
        public static bool DebugMode { get; set; }

        /// <summary>The text for a key: with no string tables, the key itself.</summary>
        public static string GetString(string key)
        {
            return key;
        }
    }
}
