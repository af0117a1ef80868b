// Stand-in for Autodesk.Revit.DB.FamilyManager: the family parameters and types of a family document.
namespace Autodesk.Revit.DB
{
    public class FamilyManager
    {
    }
}
