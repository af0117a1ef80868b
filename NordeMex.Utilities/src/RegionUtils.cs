/*
 * Reads the current region and language from .NET culture settings, with fixed fallbacks when a
 * lookup throws.
 */
using System.Globalization;
using System.Threading;

namespace NordeMex.Utilities
{
    public class RegionUtils
    {
        public static string GetRegionName(string defaultRegion = "")
        {
            string region = "ISO";
            try
            {
                if (!string.IsNullOrWhiteSpace(defaultRegion))
                {
                    region = defaultRegion;
                }
                // The result is the current region's two-letter code, and the earlier value
                // survives only if this lookup throws.
                region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
            catch { }
            return region;
        }

        public static string GetCurrentCultureInfoTwoLettersForLanguageSet()
        {
            string languageCode = "en";
            try
            {

                var info = GetOriginalCulture();
                // de-AT and de-DE both map to "de". Other cultures give their lower-cased
                // two-letter language code, and "en" remains if the lookup throws.
                if (info.IetfLanguageTag == "de-AT"|| info.IetfLanguageTag == "de-DE")
                {
                    languageCode = "de";
                }
                else
                {
                    languageCode = info.TwoLetterISOLanguageName.ToLower();
                }
            }
            catch { }
            return languageCode;
        }

        public static CultureInfo GetOriginalCulture()
        {
            // A new thread that is never started reports the culture that new threads receive,
            // unaffected by changes made to the calling thread's CurrentCulture.
            var job = new Thread(EmptyAsyncMethod);
            return job.CurrentCulture;
        }

        private static void EmptyAsyncMethod()
        {
        }
    }
}
