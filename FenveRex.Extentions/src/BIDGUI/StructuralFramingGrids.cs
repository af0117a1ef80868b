using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.BIDGUI
{
    /// <summary>
    /// Location marks of beams from the grids: the point of the beam's location line (start, middle
    /// or end) is marked with the names of the two nearest grids that cross each other, for example
    /// "A-3" (names in order).
    /// </summary>
    public class StructuralFramingGrids
    {
        public enum LocationMarkType
        {
            StartLocationMark,
            LocationMark,
            EndLocationMark
        }

        private readonly UIApplication _uiApp;

        public StructuralFramingGrids(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        /// <summary>
        /// Writes the mark into the text parameter of each element that has a location line;
        /// returns the elements written.
        /// </summary>
        public List<Element> SetLocationMarks(List<Element> elements, string parameterName, LocationMarkType locationMarkType)
        {
            List<Element> processed = new List<Element>();
            Document doc = _uiApp.ActiveUIDocument.Document;
            List<Grid> grids = new FilteredElementCollector(doc).OfClass(typeof(Grid)).Cast<Grid>().Where(g => g.Curve is Line).ToList();
            foreach (Element element in elements)
            {
                LocationCurve location = element.Location as LocationCurve;
                Parameter parameter = ParameterUtils.GetParameter(element, parameterName);
                if (location == null || parameter == null || parameter.IsReadOnly || parameter.StorageType != StorageType.String)
                    continue;
                XYZ point = locationMarkType == LocationMarkType.StartLocationMark ? location.Curve.GetEndPoint(0)
                    : locationMarkType == LocationMarkType.EndLocationMark ? location.Curve.GetEndPoint(1)
                    : (location.Curve.GetEndPoint(0) + location.Curve.GetEndPoint(1)) / 2;
                string mark = GetLocationMark(grids, point);
                if (mark != null && parameter.Set(mark))
                    processed.Add(element);
            }
            return processed;
        }

        /// <summary>
        /// The nearest grid and the nearest grid that is not parallel to it (in plan), or null.
        /// </summary>
        public static string GetLocationMark(List<Grid> grids, XYZ point)
        {
            XYZ flat = new XYZ(point.X, point.Y, 0);
            List<Grid> byDistance = grids.OrderBy(g => Distance((Line)g.Curve, flat)).ToList();
            if (byDistance.Count == 0)
                return null;
            Grid first = byDistance[0];
            XYZ direction = Flat(((Line)first.Curve).Direction);
            Grid second = byDistance.Skip(1).FirstOrDefault(g => Math.Abs(Flat(((Line)g.Curve).Direction).CrossProduct(direction).Z) > 1e-6);
            if (second == null)
                return null;
            return string.Join("-", new[] { first.Name, second.Name }.OrderBy(n => n, StringComparer.Ordinal));
        }

        private static XYZ Flat(XYZ vector)
        {
            return new XYZ(vector.X, vector.Y, 0).Normalize();
        }

        // Distance in plan from the point to the grid's unbounded line.
        private static double Distance(Line line, XYZ point)
        {
            XYZ origin = line.GetEndPoint(0);
            XYZ direction = Flat(line.Direction);
            XYZ toPoint = new XYZ(point.X - origin.X, point.Y - origin.Y, 0);
            return Math.Abs(direction.CrossProduct(toPoint).Z);
        }
    }
}
