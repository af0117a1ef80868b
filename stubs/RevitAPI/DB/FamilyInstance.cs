// Stand-in for Autodesk.Revit.DB.FamilyInstance: a placed instance of a family symbol.
namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
    }
}
