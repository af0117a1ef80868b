// Stand-in for Tallenex.Mui.Utils.Culture, the maker's culture helper (not shipped).
using System.Globalization;
using System.Threading;

namespace Tallenex.Mui.Utils
{
    public static class Culture
    {
        // The culture the thread had when the library was first used.
        private static readonly CultureInfo original = Thread.CurrentThread.CurrentCulture;

        /// <summary>Puts the current thread back on the culture it started with.</summary>
        public static void ResetCurrentCultureToOriginal()
        {
            Thread.CurrentThread.CurrentCulture = original;
        }

        /// <summary>Keeps the current culture but writes and reads numbers with an English decimal point.</summary>
        public static void SetEnglishDecimalNumberFormat()
        {
            CultureInfo culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = ",";
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
