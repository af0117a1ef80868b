using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.HiddenGroup;
using Tallenex.Mui;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Opens the settings dialog of the selected (or picked) hidden group's grid and updates the group.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class HiddenGroupManageCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            return InsertMehods.ManageHiddenGroup(uiApp, Localization.GetString("globalCaptionManageVirtualGrid"));
        }
    }
}
