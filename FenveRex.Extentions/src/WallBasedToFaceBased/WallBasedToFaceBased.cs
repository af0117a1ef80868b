/*
 * Converts a family to face-hosted in a document, using Revit's FamilyUtils.
 */
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.WallBasedToFaceBased
{
    public class WallBasedToFaceBased
    {
        public static void ConvertToFaceBased(
            Document document,
            Family family)
        {
            ElementId id = family.Id;

            // If the family cannot be converted, nothing happens and no error is raised.
            if (FamilyUtils.FamilyCanConvertToFaceHostBased(document, id))
            {
                FamilyUtils.ConvertFamilyToFaceHostBased(document, id);
            }
        }
    }
}
