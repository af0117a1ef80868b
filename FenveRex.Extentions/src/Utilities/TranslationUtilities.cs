using Tallenex.Mui;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Texts shown to the user, by message code.
    /// </summary>
    public class TranslationUtilities
    {
        /// <summary>
        /// The text for a message code in the current language.
        /// </summary>
        public static string GetMessageText(string messageCode)
        {
            return Localization.GetString(messageCode);
        }
    }
}
