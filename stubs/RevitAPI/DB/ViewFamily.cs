// Stand-in for Autodesk.Revit.DB.ViewFamily: the family of a view type (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ViewFamily
    {
        Invalid = 101,
        ThreeDimensional = 102,
        FloorPlan = 109,
        CeilingPlan = 111,
        StructuralPlan = 120
    }
}
