// Stand-in for Autodesk.Revit.DB.Phase: a construction phase.
namespace Autodesk.Revit.DB
{
    public class Phase : Element
    {
    }
}
