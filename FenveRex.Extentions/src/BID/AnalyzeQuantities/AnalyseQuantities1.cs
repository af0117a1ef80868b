using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.BID.AnalyzeQuantities
{
    /// <summary>
    /// The quantity analysis: the selected elements grouped by the chosen parameters with their
    /// quantities summed (FormAnalyseQuantities1 with ElementBrowserAQ1). When the form closes asking
    /// for new data (categories picked in it are selected in the model), it opens again on the
    /// new selection.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AnalyseQuantities1 : IExternalCommand
    {
        public const string SelectedParametersFile = "spap_" + GlobalConstantsBid.File_Default;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            Document document = uiApp.ActiveUIDocument.Document;
            FormAnalyseQuantities1 form;
            do
            {
                List<Element> picked = uiApp.ActiveUIDocument.Selection.Elements.Cast<Element>().ToList();
                List<ElementInfoCS> infos = ElementInfoCS.ConvertElementsToElementInfoCSList(document, picked, true, null, null);
                form = new FormAnalyseQuantities1(uiApp, this, SelectedParametersFile);
                AnalyseParametersController controller = new AnalyseParametersController();
                controller.Init("groupingap_" + SelectedParametersFile, SelectedParametersFile);
                // The analysis' own default columns (the quantity, the mark) when none are saved yet.
                controller.FormDefaultParameters = form.elementBrowser.DefaultColumnsInitialization(null);
                if (form.ShowDialog(new List<Document> { document }, infos, new HashSet<ElementInfoCS>(infos), SelectedParametersFile, controller) == DialogResult.Cancel)
                {
                    return Result.Cancelled;
                }
            }
            while (form.ExitCode == FormAnalyseQuantities1.ExitCodes.RefreshData);
            return Result.Succeeded;
        }
    }
}
