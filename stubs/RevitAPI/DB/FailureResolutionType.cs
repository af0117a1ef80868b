// Stand-in for the host's Autodesk.Revit.DB.FailureResolutionType (Revit): the kinds of resolution
// tried on a failure. The stand-in tries none, so the code names no member.
namespace Autodesk.Revit.DB
{
    public enum FailureResolutionType
    {
    }
}
