// Stand-in for Autodesk.Revit.DB.SpatialElementBoundaryOptions: how room and space boundaries are
// computed.
namespace Autodesk.Revit.DB
{
    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;
    }
}
