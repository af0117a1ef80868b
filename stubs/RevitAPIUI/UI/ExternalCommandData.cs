// Stand-in for the host's Autodesk.Revit.UI.ExternalCommandData (Revit): what the host hands a command.
namespace Autodesk.Revit.UI
{
    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; set; }
    }
}
