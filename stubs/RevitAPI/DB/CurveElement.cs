// Stand-in for Autodesk.Revit.DB.CurveElement: a model or detail curve element.
namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
    }
}
