// Stand-in for Autodesk.Revit.DB.Mullion: a mullion of a curtain grid.
namespace Autodesk.Revit.DB
{
    public class Mullion : FamilyInstance
    {
    }
}
