// Stand-in for Autodesk.Revit.DB.Plumbing.PipeSystemType (Revit): the system classification of a pipe
// connector (the host's numeric values; only the members the suite names).
namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType
    {
        UndefinedSystemType = 0
    }
}
