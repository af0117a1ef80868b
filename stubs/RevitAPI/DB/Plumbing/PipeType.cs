// Stand-in for Autodesk.Revit.DB.Plumbing.PipeType (Revit): a pipe type, with its schedule (class) and
// its routing preferences.
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType
    {
        public PipeScheduleType Class { get; set; }
    }
}
