// Stand-in for Autodesk.Revit.DB.AnnotationSymbol: an annotation symbol placed in a view.
namespace Autodesk.Revit.DB
{
    public class AnnotationSymbol : FamilyInstance
    {
    }
}
