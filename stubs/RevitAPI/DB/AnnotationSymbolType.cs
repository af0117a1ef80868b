// Stand-in for Autodesk.Revit.DB.AnnotationSymbolType: an annotation symbol type.
namespace Autodesk.Revit.DB
{
    public class AnnotationSymbolType : FamilySymbol
    {
    }
}
