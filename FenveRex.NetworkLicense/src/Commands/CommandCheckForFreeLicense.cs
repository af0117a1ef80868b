/*
 * Revit external command, marked read-only so it may not change the document; it only hands the
 * run to Core.Core with the action name CommandCheckForFreeLicense.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.NetworkLicense.Commands
{
    /// <summary>
    /// Tells whether the network license is free
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandCheckForFreeLicense : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var core = new Core.Core { uiApp = commandData.Application, elements = elements, action = "CommandCheckForFreeLicense" };
            core.Start();
            // The Result is read only once Start has returned.
            return core.Result;
        }
    }
}
