/*
 * Reads the document's area and volume settings and the boundary location they set for a spatial
 * element type. If the settings cannot be read, it falls back to CoreBoundary.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
    public class AreaVolumeSettingsUtils
    {
        /// <summary>
        /// Returns null when GetAreaVolumeSettings throws.
        /// </summary>
        public static AreaVolumeSettings GetVolumeCalculationSetting(Document doc)
        {
            AreaVolumeSettings output = null;

            try
            {
                output = AreaVolumeSettings.GetAreaVolumeSettings(doc);
                return output;
            }
            catch
            {

            }
            return output;
        }

        public static SpatialElementBoundaryLocation GetSpatialElementBoundaryLocation(Document doc, SpatialElementType spatialElementType)
        {
            // CoreBoundary is returned only when no settings object could be obtained.
            SpatialElementBoundaryLocation output = SpatialElementBoundaryLocation.CoreBoundary;

            AreaVolumeSettings vcm = GetVolumeCalculationSetting(doc);

            if (vcm != null)
            {
                output = vcm.GetSpatialElementBoundaryLocation(spatialElementType);
            }

            return output;
        }
    }
}
