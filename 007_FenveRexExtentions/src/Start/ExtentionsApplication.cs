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

            // Step 10 (issue 11): inserting elements, calculations, interference checks and the smaller tools.
            AddButton(panel, assemblyPath, "UpdateCheck", "Update check", typeof(UpdateCheckCommand), "Ask the software information service whether a newer build exists.");
            AddButton(panel, assemblyPath, "CostNorms", "Cost norms", typeof(CostNormsCommand), "Amount, work hours and price of each cost-norm job for the selected element.");
            AddButton(panel, assemblyPath, "WallBasedToFaceBased", "Face based", typeof(WallBasedToFaceBasedCommand), "Convert the selected wall-based families to face-based ones.");
            AddButton(panel, assemblyPath, "OpeningAreas", "Opening areas", typeof(OpeningAreasCommand), "Area of the analytical openings of each selected element.");
            AddButton(panel, assemblyPath, "ExplodeWall", "Explode wall", typeof(ExplodeWallCommand), "Replace each selected layered wall by one wall per layer.");
            AddButton(panel, assemblyPath, "ThermalMass", "Thermal mass", typeof(ThermalMassCommand), "Thermal mass of the exterior and interior faces of the selected elements' types.");
            AddButton(panel, assemblyPath, "SharedParameters", "Shared parameters", typeof(SharedParametersCommand), "Create and bind the thermal-mass shared parameters in the file and group of the settings.");
            AddButton(panel, assemblyPath, "WallProfile", "Wall profile", typeof(WallProfileCommand), "Profile of the exterior face of each selected wall.");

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
