using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.HiddenGroup;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Loads the planning origin family of the document's unit system from the component library
    /// where the document lacks it.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class LoadUnloadedFamiliesCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            InsertMehods.SetPrefix(uiApp.ActiveUIDocument.Document);
            InsertMehods.LoadUnloadedFamilies(uiApp, LibraryPath);
            return Result.Succeeded;
        }
    }
}
