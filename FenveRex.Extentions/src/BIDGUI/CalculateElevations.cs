/*
 * Writes the top or bottom Z of each element's bounding box into a writable double parameter,
 * measured from a reference that the code string picks. Returns the elements whose parameter was
 * set. Elements that lack a box, the parameter or a level are skipped, and an exception skips only
 * that element.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.BIDGUI
{
    /// <summary>
    /// Writes the top or bottom elevation of elements (their bounding box) into a length
    /// parameter: code "PT"/"PB" from the project's origin, "LT"/"LB" from the element's level,
    /// "T"/"B" from the shared coordinates' origin (the active project location).
    /// </summary>
    public static class CalculateElevations
    {
        public static List<Element> CalculateElevationss(string code, List<Element> elements, string parameterName, UIApplication uiApp)
        {
            List<Element> processed = new List<Element>();
            if (elements == null || string.IsNullOrEmpty(code))
                return processed;
            // Only the last letter chooses the side. A code ending in "T" uses the box maximum, so
            // "LB" uses the minimum.
            bool top = code.EndsWith("T");
            foreach (Element element in elements)
            {
                try
                {
                    BoundingBoxXYZ box = element.get_BoundingBox(null);
                    Parameter parameter = ParameterUtils.GetParameter_InstanceOrType(element, parameterName);
                    if (box == null || parameter == null || parameter.IsReadOnly || parameter.StorageType != StorageType.Double)
                        continue;
                    XYZ point = top ? box.Max : box.Min;
                    double elevation = point.Z;
                    if (code.StartsWith("L"))
                    {
                        Level level = LevelUtils.GetLevel(element);
                        if (level == null)
                            continue;
                        elevation -= level.Elevation;
                    }
                    else if (!code.StartsWith("P"))
                    {
                        // Codes starting with neither "L" nor "P", such as "T", map the point
                        // through the inverse of the active location's transform, so Z is read in
                        // shared coordinates.
                        elevation = element.Document.ActiveProjectLocation.GetTotalTransform().Inverse.OfPoint(point).Z;
                    }
                    if (parameter.Set(elevation))
                        processed.Add(element);
                }
                catch
                {
                }
            }
            return processed;
        }
    }
}
