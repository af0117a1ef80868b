using System.IO;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Where the families of the component library are found for a document's unit system.
    /// </summary>
    public static class LibraryUtilities
    {
        /// <summary>
        /// The Metric or Imperial subfolder of the library (by the unit system), ending with a separator.
        /// With fallBackToLibraryPath, the library folder itself when that subfolder does not exist.
        /// </summary>
        public static string GetLibraryLocation(DisplayUnit unitSystem, string libraryPath, bool fallBackToLibraryPath = false)
        {
            string location = Path.Combine(libraryPath, unitSystem == DisplayUnit.IMPERIAL ? "Imperial" : "Metric");
            if (fallBackToLibraryPath && !Directory.Exists(location))
            {
                location = libraryPath;
            }
            return location.EndsWith(Path.DirectorySeparatorChar.ToString()) ? location : location + Path.DirectorySeparatorChar;
        }
    }
}
