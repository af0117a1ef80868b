namespace FenveRex.Extentions.Resources.ML
{
    /// <summary>
    /// The add-in's message texts: each key class (HangersManager, Ifc, ...) names its keys, and
    /// GetString gives the text of a key in the current language.
    /// </summary>
    public static class ML
    {
        public static string GetString(string key)
        {
            return Tallenex.Mui.Localization.GetString(key);
        }
    }
}
