// Stand-in for Autodesk.Revit.DB.SpatialElementType: the kind of a spatial element (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum SpatialElementType
    {
        Room = 1
    }
}
