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
        /// The type named symbolName of the file's family (the family named after the file): taken from the
        /// document when the family is already loaded (AlreadyExists), else loaded from the file (see
        /// LoadFamily). Null when the file or the type is missing or the load fails; with showMessages the
        /// failure is shown under caption.
        /// </summary>
        public static FamilySymbol LoadFamilySymbol(UIApplication uiApp, string filePath, string symbolName, bool showMessages, ref LoadFamilyResult loadFamilyResult, string caption)
        {
            Family family = LoadFamily(uiApp.ActiveUIDocument.Document, filePath, false, showMessages, ref loadFamilyResult, caption);
            if (family == null)
                return null;
            FamilySymbol symbol = family.Symbols.Cast<FamilySymbol>().FirstOrDefault(s => s.Name == symbolName);
            if (symbol == null && showMessages)
                MessageBox.Show(family.Name + ": " + symbolName, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return symbol;
        }

        /// <summary>
        /// The file's family, loaded as LoadFamily does; failures are shown under caption.
        /// </summary>
        public static Family LoadFamilyOverwriteExisting(UIApplication uiApp, string filePath, bool overrideExisting, out LoadFamilyResult loadFamilyResult, string caption)
        {
            loadFamilyResult = LoadFamilyResult.Unknown;
            return LoadFamily(uiApp.ActiveUIDocument.Document, filePath, overrideExisting, true, ref loadFamilyResult, caption);
        }

        /// <summary>
        /// Loads the file's family in its own transaction unless one is open (Loaded). A family of that
        /// name in the document is kept (AlreadyExists) unless overrideExisting, when the load is asked of
        /// the host, which does not reload it (AlreadyExistsOrRevitFailed). FileNotFound when the file is
        /// missing, ErrorInvalidOperationException when the host refuses; null then.
        /// </summary>
        private static Family LoadFamily(Document document, string filePath, bool overrideExisting, bool showMessages, ref LoadFamilyResult loadFamilyResult, string caption)
        {
            string familyName = Path.GetFileNameWithoutExtension(filePath);
            Family family = new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == familyName);
            if (family != null && !overrideExisting)
            {
                loadFamilyResult = LoadFamilyResult.AlreadyExists;
                return family;
            }
            if (!File.Exists(filePath))
            {
                loadFamilyResult = LoadFamilyResult.FileNotFound;
                if (showMessages)
                    MessageBox.Show(filePath, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            try
            {
                Family loaded;
                if (document.IsModifiable)
                {
                    loadFamilyResult = document.LoadFamily(filePath, out loaded) ? LoadFamilyResult.Loaded : LoadFamilyResult.AlreadyExistsOrRevitFailed;
                }
                else
                {
                    using (Transaction transaction = new Transaction(document, "Load family"))
                    {
                        transaction.Start();
                        loadFamilyResult = document.LoadFamily(filePath, out loaded) ? LoadFamilyResult.Loaded : LoadFamilyResult.AlreadyExistsOrRevitFailed;
                        transaction.Commit();
                    }
                }
                return loaded ?? family;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                loadFamilyResult = LoadFamilyResult.ErrorInvalidOperationException;
                if (showMessages)
                    MessageBox.Show(e.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }
    }
}
