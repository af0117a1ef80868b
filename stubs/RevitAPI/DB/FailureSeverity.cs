// Stand-in for the host's Autodesk.Revit.DB.FailureSeverity (Revit): how grave a failure is.
namespace Autodesk.Revit.DB
{
    public enum FailureSeverity
    {
        None = 0,
        Warning = 1,
        Error = 2,
        DocumentCorruption = 3
    }
}
