// Stand-in for Autodesk.Revit.DB.Plumbing.PipeType: a pipe type.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : ElementType
    {
    }
}
