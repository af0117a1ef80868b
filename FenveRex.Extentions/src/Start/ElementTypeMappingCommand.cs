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
            List<MappingElementInfo> choices = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Select(type => new MappingElementInfo { Id = type.Id.IntegerValue, UniqueId = type.UniqueId, Category = type.Category?.Name, Family = type.Family?.Name, Type = type.Name })
                .ToList();

            MappingManager manager = new MappingManager(uiApp);
            manager.AllDocuments = new List<Document> { document };
            manager.AllElements = selection;
            manager.InitialElements = new HashSet<ElementInfoCS>(selection);
            manager.EnableMultipleCategories = true;
            manager.mappingColumnData = new List<MappingColumnData> { new MappingColumnData(new DataColumn(MappingColumnName, typeof(object)), choices) };
            // The dialog's OK writes the mapping into the model's storage: inside the command's transaction.
            using (Transaction transaction = new Transaction(document, Localization.GetString("ElementTypeMapping")))
            {
                transaction.Start();
                if (manager.ShowMappingForm(Localization.GetString("ElementTypeMapping")) != DialogResult.OK)
                {
                    transaction.RollBack();
                    return Result.Cancelled;
                }
                transaction.Commit();
                return Result.Succeeded;
            }
        }
    }
}
