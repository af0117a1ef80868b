// Stand-in for the host's Autodesk.Revit.UI.Result (Revit): what an external command or application returns.
namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }
}
