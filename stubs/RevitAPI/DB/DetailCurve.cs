// Stand-in for Autodesk.Revit.DB.DetailCurve (Revit API): a curve drawn in one view (its owner view).
namespace Autodesk.Revit.DB
{
    public class DetailCurve : CurveElement
    {
    }
}
