// Stand-in for Autodesk.Revit.DB.ModelCurve (Revit API): a curve drawn in the model.
namespace Autodesk.Revit.DB
{
    public class ModelCurve : CurveElement
    {
    }
}
