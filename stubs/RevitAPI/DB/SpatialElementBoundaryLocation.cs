// Stand-in for Autodesk.Revit.DB.SpatialElementBoundaryLocation: where room and space boundaries are measured (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum SpatialElementBoundaryLocation
    {
        Finish = 0,
        Center = 1,
        CoreBoundary = 2,
        CoreCenter = 3
    }
}
