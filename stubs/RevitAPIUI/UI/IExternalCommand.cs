// Stand-in for the host's Autodesk.Revit.UI.IExternalCommand (Revit): a command the host runs from a button.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
}
