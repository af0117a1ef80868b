// Stand-in for Autodesk.Revit.DB.Structure.Truss (Revit API): a truss along its location line.
namespace Autodesk.Revit.DB.Structure
{
    public class Truss : Element
    {
    }
}
