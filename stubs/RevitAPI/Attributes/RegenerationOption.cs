// Stand-in for the host's Autodesk.Revit.Attributes.RegenerationOption (Revit).
namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption
    {
        Manual = 1
    }
}
