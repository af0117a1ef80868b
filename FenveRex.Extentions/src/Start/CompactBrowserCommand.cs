using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementExtentions;
using NordeMex.Global;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// "Compact browser": the older element browser (ElementBrowserCompact in its host form) on the
    /// selected elements, or on the categories picked when nothing is selected. Choosing other columns
    /// closes the form, which opens again with them.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CompactBrowserCommand : IExternalCommand
    {
        public const string SelectedParametersFile = "Compact_SelectedParameters.xml";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            Document document = uiApp.ActiveUIDocument.Document;
            List<ElementInfoCS> selection = ElementInfoCS.ConvertElementsToElementInfoCSList(document, uiApp.ActiveUIDocument.Selection.Elements.Cast<Element>().ToList(), true);
            FormModifyElementsGroupingByParametersCompact form;
            do
            {
                form = new FormModifyElementsGroupingByParametersCompact();
                form.elementBrowser.Init(SelectedParametersFile);
                // With its element manager: the grid's rows select their elements in the model, and its menu isolates, unhides and shows them.
                if (!form.elementBrowser.Init(uiApp, new List<Document> { document }, selection, new HashSet<ElementInfoCS>(selection), null, null, true, true))
                {
                    return Result.Cancelled;
                }
                // The element manager hides, unhides and sets the section box in sub-transactions: inside the command's transaction.
                using (Transaction transaction = new Transaction(document, Localization.GetString("CompactBrowser")))
                {
                    transaction.Start();
                    form.ShowDialog();
                    transaction.Commit();
                }
            }
            while (form.ExitCode == FormExitCodes.AnotherElementGroping);
            return Result.Succeeded;
        }
    }
}
