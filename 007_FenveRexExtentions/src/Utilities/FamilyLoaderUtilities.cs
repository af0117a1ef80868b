using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Loads families of the component library into the active document.
    /// </summary>
    public static class FamilyLoaderUtilities
    {
        /// <summary>
        /// The type named symbolName of the family of the file (the family named after the file): taken
        /// from the document when the family is already loaded (AlreadyExists), else loaded from the file
        /// (Loaded), in its own transaction unless one is open. Null when the file or the type is missing
        /// (FileNotFound) or the load fails; with showMessages the failure is shown under caption.
        /// </summary>
        public static FamilySymbol LoadFamilySymbol(UIApplication uiApp, string filePath, string symbolName, bool showMessages, ref LoadFamilyResult loadFamilyResult, string caption)
        {
            Document document = uiApp.ActiveUIDocument.Document;
            string familyName = Path.GetFileNameWithoutExtension(filePath);
            Family family = new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == familyName);
            try
            {
                if (family != null)
                {
                    loadFamilyResult = LoadFamilyResult.AlreadyExists;
                }
                else if (!File.Exists(filePath))
                {
                    loadFamilyResult = LoadFamilyResult.FileNotFound;
                    if (showMessages)
                        MessageBox.Show(filePath, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
                else if (document.IsModifiable)
                {
                    loadFamilyResult = document.LoadFamily(filePath, out family) ? LoadFamilyResult.Loaded : LoadFamilyResult.AlreadyExistsOrRevitFailed;
                }
                else
                {
                    using (Transaction transaction = new Transaction(document, "Load family"))
                    {
                        transaction.Start();
                        loadFamilyResult = document.LoadFamily(filePath, out family) ? LoadFamilyResult.Loaded : LoadFamilyResult.AlreadyExistsOrRevitFailed;
                        transaction.Commit();
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                loadFamilyResult = LoadFamilyResult.ErrorInvalidOperationException;
                if (showMessages)
                    MessageBox.Show(e.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            if (family == null)
                return null;
            FamilySymbol symbol = family.Symbols.Cast<FamilySymbol>().FirstOrDefault(s => s.Name == symbolName);
            if (symbol == null && showMessages)
                MessageBox.Show(familyName + ": " + symbolName, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return symbol;
        }
    }
}
