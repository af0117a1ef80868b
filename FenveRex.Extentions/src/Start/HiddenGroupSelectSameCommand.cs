using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.HiddenGroup;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Selects the members of the selected (or picked) hidden group element's group in its room.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class HiddenGroupSelectSameCommand : GlobalTransactionCommand
    {
        protected override Result Run(UIApplication uiApp)
        {
            return InsertMehods.SelectHddenGroupElementsInSpatialElementsSameGroup(uiApp);
        }
    }
}
