// Stand-in for Autodesk.Revit.DB.ModelLine (Revit API): a straight model curve.
namespace Autodesk.Revit.DB
{
    public class ModelLine : ModelCurve
    {
    }
}
