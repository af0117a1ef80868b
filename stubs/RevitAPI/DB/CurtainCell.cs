// Stand-in for Autodesk.Revit.DB.CurtainCell: one panel cell of a curtain grid.
namespace Autodesk.Revit.DB
{
    public class CurtainCell
    {
    }
}
