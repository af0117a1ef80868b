using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Small helpers for texts shown to the user.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The name of a built-in category as the document shows it; the category's enum name when
        /// the document does not have it.
        /// </summary>
        public static string GetLabelFor(Document doc, BuiltInCategory category)
        {
            Category cat = doc != null ? doc.Settings.Categories.get_Item(category) : null;
            return cat != null ? cat.Name : category.ToString();
        }
    }
}
