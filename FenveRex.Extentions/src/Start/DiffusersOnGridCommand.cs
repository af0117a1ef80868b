using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Diffusers on a virtual grid: the picked grid element's grid gets a diffuser type (picked) at its
    /// points, grouped and bound to the grid so that they follow it.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class DiffusersOnGridCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            new VGFamilyInstanceInsertionManager(uiApp).InsertToVirtualGrid(uiApp.ActiveUIDocument.Document, true, Localization.GetString("FormSelectFamilyType"));
            return Result.Succeeded;
        }
    }
}
