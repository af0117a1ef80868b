// Stand-in for Autodesk.Revit.DB.AreaVolumeSettings: the area and volume computation settings of a
// document: where room and space boundaries are measured.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class AreaVolumeSettings : Element
    {
        // The document's settings element (made when first asked for).
        public static AreaVolumeSettings GetAreaVolumeSettings(Document document)
        {
            return document.Elements.OfType<AreaVolumeSettings>().FirstOrDefault() ?? document.AddElement(new AreaVolumeSettings { Name = "Area and Volume Computations" });
        }

        // Boundaries are measured at the wall finish, the host's setting for a new document.
        public SpatialElementBoundaryLocation GetSpatialElementBoundaryLocation(SpatialElementType spatialElementType)
        {
            return SpatialElementBoundaryLocation.Finish;
        }
    }
}
