/*
 * Gives every column definition without categories the category passed in. It then creates all the
 * definitions as shared parameters through SharedParameters. When asked, it shows one message
 * built from the static texts that call leaves behind: errors, created parameters and existing
 * parameters. A null or empty dictionary does nothing, and the definitions are changed in place.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Utilities;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// Creates the data reader's columns as shared project parameters (through Utilities' SharedParameters).
    /// </summary>
    public class DataReaderSharedParametersManager
    {
        /// <summary>
        /// A definition without categories is bound to the given category.
        /// </summary>
        public static void CreateSharedParametersFromColumns(Document doc, BuiltInCategory bic, string file, string group, Dictionary<string, SharedParameters.Definition> defs, bool showMessages)
        {
            if (defs == null || defs.Count == 0)
                return;
            foreach (SharedParameters.Definition def in defs.Values)
            {
                // With BuiltInCategory.INVALID as the category, definitions without categories are
                // passed on unchanged.
                if ((def.Categories == null || def.Categories.Size == 0) && bic != BuiltInCategory.INVALID)
                {
                    if (def.Categories == null)
                        def.Categories = doc.Application.Create.NewCategorySet();
                    def.Categories.Insert(doc.Settings.Categories.get_Item(bic));
                }
            }
            SharedParameters.CreateSharedParametersNew(doc, file, group, defs);
            if (showMessages)
            {
                // SharedParameters reports through static properties, so they are read right after
                // CreateSharedParametersNew.
                string message = SharedParameters.ErrorMessage;
                if (!string.IsNullOrEmpty(SharedParameters.CreatedParameters))
                    message += "\n" + SharedParameters.CreatedParameters;
                if (!string.IsNullOrEmpty(SharedParameters.ExistingParameters))
                    message += "\n" + SharedParameters.ExistingParameters;
                // No box is shown when the combined text is only white space.
                if (message.Trim().Length > 0)
                    MessageBox.Show(message.Trim(), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
