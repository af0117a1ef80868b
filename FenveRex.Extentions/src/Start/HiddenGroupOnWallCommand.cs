using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.HiddenGroup;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Virtual grid on a wall: as in a room, the elements in a row along the picked wall from the end
    /// nearer the picked point.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class HiddenGroupOnWallCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            return InsertMehods.InsertVirtualGroupOnWall(uiApp, Localization.GetString("FormSelectFamilyType"));
        }
    }
}
