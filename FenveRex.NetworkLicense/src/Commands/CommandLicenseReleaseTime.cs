using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.NetworkLicense.Commands
{
    /// <summary>
    /// Sets the time without use after which the network license is released
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandLicenseReleaseTime : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var core = new Core.Core { uiApp = commandData.Application, elements = elements, action = "CommandLicenseReleaseTime" };
            core.Start();
            return core.Result;
        }
    }
}
