using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Writes the elevation of elements into a named parameter, by a code of the coordinate system
    /// and the point measured: an optional first letter S (shared), P (project) or L (above the
    /// element's level), then T (top), B (bottom) or C (centre) of its bounding box. "T" and "B"
    /// alone measure in project coordinates.
    /// </summary>
    public class CalculateElevations
    {
        public static void CalculateElevationss(string code, List<Element> elements, string parameterName, UIApplication uiApp, bool showMessages = true)
        {
            if (string.IsNullOrWhiteSpace(code) || elements == null || string.IsNullOrWhiteSpace(parameterName))
                return;
            int written = 0;
            foreach (Element el in elements)
            {
                double elevation = CalculateElevation(code, el);
                if (double.IsNaN(elevation))
                    continue;
                Parameter p = ParameterUtils.GetParameter(el, parameterName);
                if (p == null || p.IsReadOnly)
                    continue;
                // A text parameter gets the value in the document's display length unit, as the
                // host-level elevation writes it; a number parameter the internal value.
                if (p.StorageType == StorageType.String)
                    ParameterUtils.SetParameterValue(p, FenveRex.UnitUtilities.MyUnit.ConvertFromApiWithRounding(elevation, FenveRex.UnitUtilities.MyUnit.GetDisplayUnitType(el.Document, UnitType.UT_Length), UnitType.UT_Length, el.Document).ToString());
                else
                    ParameterUtils.SetParameterValue(p, elevation);
                written++;
            }
            if (showMessages)
                TaskDialog.Show(parameterName, string.Format(Tallenex.Mui.Localization.GetString("messageElevationsCalculated"), written));
        }

        /// <summary>
        /// The elevation of the element by the code; NaN when it has no bounding box or location
        /// point, or when the code asks for the level and it has none.
        /// </summary>
        public static double CalculateElevation(string code, Element el)
        {
            if (el == null || string.IsNullOrWhiteSpace(code))
                return double.NaN;
            code = code.Trim().ToUpper();
            char system = code.Length > 1 ? code[0] : 'P';
            char position = code[code.Length - 1];

            double bottom, top;
            BoundingBoxXYZ box = el.get_BoundingBox(null);
            if (box != null)
            {
                bottom = box.Min.Z;
                top = box.Max.Z;
            }
            else
            {
                XYZ point = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(el);
                if (point == null)
                    return double.NaN;
                bottom = top = point.Z;
            }
            double elevation = position == 'T' ? top : position == 'C' ? (top + bottom) / 2 : bottom;

            if (system == 'L')
            {
                Level level = LevelUtils.GetLevel(el);
                if (level == null)
                    return double.NaN;
                return elevation - level.Elevation;
            }
            if (system == 'S' && el.Document != null && el.Document.ActiveProjectLocation != null)
                return el.Document.ActiveProjectLocation.GetTotalTransform().OfPoint(new XYZ(0, 0, elevation)).Z;
            return elevation;
        }
    }
}
