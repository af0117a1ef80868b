using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements;
using FenveRex.Extentions.InsertElements.HiddenGroup;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using FenveRex.Extentions.Utilities;
using Tallenex.Mui;
using ConfigAppDomain = FenveRex.NetworkLicense.ExtentionFunctions.ConfigAppDomain;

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
