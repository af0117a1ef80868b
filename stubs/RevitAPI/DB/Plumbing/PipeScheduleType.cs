// Stand-in for Autodesk.Revit.DB.Plumbing.PipeScheduleType (Revit): a pipe schedule (wall thickness
// class) that pipe segments and pipe types name.
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeScheduleType : ElementType
    {
    }
}
