using System.Reflection;
using Autodesk.Revit.UI;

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
