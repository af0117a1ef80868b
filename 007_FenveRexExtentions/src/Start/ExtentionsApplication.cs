using System.Reflection;
using Autodesk.Revit.UI;
using FenveRex.NetworkLicense.Commands;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// The add-in's start: Revit creates it from FenveRex.Extentions.addin and calls OnStartup, which
    /// puts a ribbon panel with one push button per command on the Add-Ins tab.
    /// </summary>
    public class ExtentionsApplication : IExternalApplication
    {
        public const string PanelName = "FenveRex Extentions";

        public Result OnStartup(UIControlledApplication application)
        {
            RibbonPanel panel = application.CreateRibbonPanel(PanelName);
            string assemblyPath = Assembly.GetExecutingAssembly().Location;

            AddButton(panel, assemblyPath, "Rate", "Rate", typeof(RateCommand), "Rate the add-in and send a review.");

            // Step 11 (issue 12): family and type browsers, element filter, parameters from Excel, sort marks, room data.
            AddButton(panel, assemblyPath, "ElementsFilter", "Filter elements", typeof(ElementsFilterCommand), "Filter the model's elements in a tree and select the checked ones.");

            // Part 006's network licence commands live in its own assembly.
            string licensePath = typeof(CommandGetLicense).Assembly.Location;
            AddButton(panel, licensePath, "SetNetworkLicenceServer", "Licence server", typeof(CommandSetNetworkLicenceServer), "Set the address of the licence server.");
            AddButton(panel, licensePath, "CheckOutLicence", "Check out licence", typeof(CommandCheckOutLicence), "Check a licence out of the licence server.");
            AddButton(panel, licensePath, "LicenseFileLocation", "Licence location", typeof(CommandLicenseFileLocation), "Set the shared folder that holds the network licence file.");
            AddButton(panel, licensePath, "LicenseReleaseTime", "Release time", typeof(CommandLicenseReleaseTime), "Set the time without use after which the network licence is released.");
            AddButton(panel, licensePath, "GetLicense", "Get licence", typeof(CommandGetLicense), "Check the network licence out of the licence file.");
            AddButton(panel, licensePath, "ReleaseLicense", "Release licence", typeof(CommandReleaseLicense), "Release the network licence this machine holds.");
            AddButton(panel, licensePath, "CheckForFreeLicense", "Free licence?", typeof(CommandCheckForFreeLicense), "Tell whether the network licence is free.");
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        private static void AddButton(RibbonPanel panel, string assemblyPath, string name, string text, System.Type command, string toolTip)
        {
            var data = new PushButtonData(name, text, assemblyPath, command.FullName);
            data.ToolTip = toolTip;
            panel.AddItem(data);
        }
    }
}
