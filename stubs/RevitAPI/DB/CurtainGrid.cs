// Stand-in for Autodesk.Revit.DB.CurtainGrid: the grid of a curtain wall, with its cells and mullions.
namespace Autodesk.Revit.DB
{
    public class CurtainGrid
    {
    }
}
