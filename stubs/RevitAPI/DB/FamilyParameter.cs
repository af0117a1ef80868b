// Stand-in for Autodesk.Revit.DB.FamilyParameter: a parameter of a family document.
namespace Autodesk.Revit.DB
{
    public class FamilyParameter
    {
    }
}
