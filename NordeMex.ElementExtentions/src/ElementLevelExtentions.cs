namespace NordeMex.ElementExtentions
{
    using Autodesk.Revit.DB;
    using NordeMex.ElementUtils;

    /// <summary>
    /// The level of an element in the extension form that the add-in calls (element.Level()).
    /// </summary>
    public static class ElementLevelExtentions
    {
        /// <summary>
        /// The element's level as LevelUtils.GetLevel finds it (its level id, else its level
        /// parameters); null when it has none.
        /// </summary>
        public static Level Level(this Element element)
        {
            return LevelUtils.GetLevel(element);
        }
    }
}
