// Stand-in for Autodesk.Revit.DB.FamilyType: a type of a family document, with its parameter values.
namespace Autodesk.Revit.DB
{
    public class FamilyType
    {
    }
}
