using System.Data;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Serializations.ParameterDefinitions;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// The parameter-definition library (ParameterDefinitions.xml of the component library): checks which of its
    /// parameters the document lacks or binds to too few categories, creates them as shared parameters (the tools'
    /// common file) and tells what was missing.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ParameterLibraryCommand : IExternalCommand
    {
        public const string LibraryFileName = "ParameterDefinitions.xml";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            Document document = uiApp.ActiveUIDocument.Document;
            string libraryLocation = LibraryUtilities.GetLibraryLocation(document.DisplayUnitSystem, ConfigAppDomain.GetComponentLibaryPathToMetricOrImperial(), true);
            ParameterDefinitions library = ParameterDefinitions.DeserializeXml(uiApp, libraryLocation, LibraryFileName, SharedParameters.tools4RevitSharedFile);
            if (library == null)
            {
                message = "Parameter library not read: " + System.IO.Path.Combine(libraryLocation ?? "", LibraryFileName);
                return Result.Failed;
            }

            DataTable missing;
            string checkMessage = null;
            if (library.CheckParameters(out missing, ref checkMessage))
            {
                TaskDialog.Show("Parameter library", "All parameters of the library exist.");
                return Result.Succeeded;
            }
            using (Transaction transaction = new Transaction(document, "Parameter library"))
            {
                transaction.Start();
                library.CreateParametersFromXml(uiApp);
                transaction.Commit();
            }
            TaskDialog.Show("Parameter library", "Created or bound: " + string.Join(", ", missing.Rows.Cast<DataRow>().Select(r => r["Name"] + " (" + r["Categories"] + ")")));
            return Result.Succeeded;
        }
    }
}
