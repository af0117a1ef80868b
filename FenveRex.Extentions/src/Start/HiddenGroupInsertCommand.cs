using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.HiddenGroup;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Virtual grid in a room: an element in the room or space, its reference wall and a family type are
    /// picked; the type is placed over the room on a grid along the wall as a hidden group, whose
    /// settings dialog then opens.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class HiddenGroupInsertCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            return InsertMehods.InsertHiddenGroup(uiApp, LibraryPath, Localization.GetString("globalCaptionManageVirtualGrid"));
        }
    }
}
