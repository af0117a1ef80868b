// Stand-in for Autodesk.Revit.DB.View3D: a 3D view.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
    }
}
