/*
 * Passes the Revit application, the selected elements and the action name
 * CommandLicenseFileLocation to Core, runs it with Start, and returns Core's Result to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.NetworkLicense.Commands
{
    /// <summary>
    /// Sets the shared folder that holds the network license file
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandLicenseFileLocation : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var core = new Core.Core { uiApp = commandData.Application, elements = elements, action = "CommandLicenseFileLocation" };
            core.Start();
            // Core.Result is read only after Start has returned, so it holds the outcome of that
            // run.
            return core.Result;
        }
    }
}
