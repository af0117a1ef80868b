// Stand-in for Autodesk.Revit.DB.FamilyPlacementType: how a family is placed (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum FamilyPlacementType
    {
        WorkPlaneBased = 4,
        CurveBased = 5,
        CurveBasedDetail = 6,
        CurveDrivenStructural = 7
    }
}
