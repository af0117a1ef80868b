/*
 * Revit external command, marked read-only so it may not change the document; it only hands the
 * run to Core.Core with the action name SetNetworkLicenceServer.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.NetworkLicense.Commands
{
    /// <summary>
    /// Sets the address of the license server
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandSetNetworkLicenceServer : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var core = new Core.Core { uiApp = commandData.Application, elements = elements, action = "SetNetworkLicenceServer" };
            core.Start();
            // The Result is read only once Start has returned.
            return core.Result;
        }
    }
}
