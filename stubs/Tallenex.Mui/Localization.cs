// Stand-in for Tallenex.Mui.Localization, the maker's localisation library (not shipped).
// It has no string tables: GetString returns the key it is given.
namespace Tallenex.Mui
{
    public static class Localization
    {
        public static string GetString(string key)
        {
            return key;
        }
    }
}
