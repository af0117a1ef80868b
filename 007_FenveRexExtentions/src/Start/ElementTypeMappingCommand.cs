using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.MappingUtilities;
using FenveRex.Extentions.MappingUtilities.Persistance;
using NordeMex.ElementExtentions;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// "Type mapping": the mapping dialog (MappingManager.ShowMappingForm) on the selected elements,
    /// with one column in which each element is mapped to a family type of the model. OK stores the
    /// mapping in the model; the dialog shows it again next time.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ElementTypeMappingCommand : IExternalCommand
    {
        public const string MappingColumnName = "MappedType";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            Document document = uiApp.ActiveUIDocument.Document;
            List<ElementInfoCS> selection = ElementInfoCS.ConvertElementsToElementInfoCSList(document, uiApp.ActiveUIDocument.Selection.Elements.Cast<Element>().ToList(), true);
            List<Element> types = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).ToElements().ToList();
            List<MappingElementInfo> choices = MappingElementInfo.CreateMappingElementsInfo(ElementInfoCS.ConvertElementsToElementInfoCSList(document, types, true)) ?? new List<MappingElementInfo>();

            MappingManager manager = new MappingManager(uiApp);
            manager.AllDocuments = new List<Document> { document };
            manager.AllElements = selection;
            manager.InitialElements = new HashSet<ElementInfoCS>(selection);
            manager.EnableMultipleCategories = true;
            manager.mappingColumnData = new List<MappingColumnData> { new MappingColumnData(new DataColumn(MappingColumnName, typeof(object)), choices) };
            return manager.ShowMappingForm(Localization.GetString("ElementTypeMapping")) == DialogResult.OK ? Result.Succeeded : Result.Cancelled;
        }
    }
}
