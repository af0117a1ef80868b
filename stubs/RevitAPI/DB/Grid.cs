// Stand-in for Autodesk.Revit.DB.Grid (Revit API): a grid line.
namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
        public Curve Curve { get; set; }
    }
}
