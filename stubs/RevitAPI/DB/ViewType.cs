// Stand-in for Autodesk.Revit.DB.ViewType: the kind of a view (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        CeilingPlan = 2,
        ThreeD = 4,
        Schedule = 5,
        DrawingSheet = 6,
        EngineeringPlan = 115,
        AreaPlan = 116,
        Section = 117
    }
}
