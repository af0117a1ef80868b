// Stand-in for the host's Autodesk.Revit.UI.IExternalApplication (Revit): an add-in the host starts
// and shuts down.
namespace Autodesk.Revit.UI
{
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }
}
