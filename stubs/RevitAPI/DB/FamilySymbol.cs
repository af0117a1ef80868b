// Stand-in for Autodesk.Revit.DB.FamilySymbol: a type of a family.
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : ElementType
    {
        public Family Family { get; set; }
    }
}
