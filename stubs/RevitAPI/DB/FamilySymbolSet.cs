// Stand-in for Autodesk.Revit.DB.FamilySymbolSet: a set of family symbols.
namespace Autodesk.Revit.DB
{
    public class FamilySymbolSet
    {
    }
}
