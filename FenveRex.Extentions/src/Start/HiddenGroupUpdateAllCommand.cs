using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.HiddenGroup;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Brings every hidden group of the model to its grid (after rooms changed or members were deleted).
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class HiddenGroupUpdateAllCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            return InsertMehods.UpdateAllVirtualGroups(uiApp, Localization.GetString("messageUpdatingVirtualGroups"));
        }
    }
}
