using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Sprinklers on a virtual grid, as the diffusers.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SprinklersOnGridCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            new VGFamilyInstanceInsertionManager(uiApp).InsertToVirtualGridSprinkler(uiApp.ActiveUIDocument.Document, true, Localization.GetString("FormSelectFamilyType"));
            return Result.Succeeded;
        }
    }
}
