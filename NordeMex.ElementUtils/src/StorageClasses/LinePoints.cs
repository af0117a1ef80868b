/*
 * Stores a line as its two end points wrapped in XYZPoint and recreates a Revit line from them.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Global;

using NordeMex.Geometry;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class LinePoints
    {
        public XYZPoint P0;
        public XYZPoint P1;

        public LinePoints()
        {
        }

        /// <summary>
        /// End point 0 becomes P0 and end point 1 becomes P1, so the line's direction is kept.
        /// </summary>
        public LinePoints(Autodesk.Revit.DB.Line line)
            : this(NordeMex.Geometry.CurveUtils.GetEndPoint(line, 0), NordeMex.Geometry.CurveUtils.GetEndPoint(line, 1))
        {
        }
        public LinePoints(XYZ p0, XYZ p1)
        {
            P0 = new XYZPoint(p0);
            P1 = new XYZPoint(p1);
        }

        public Autodesk.Revit.DB.Line GetGeometryLine(UIApplication uiApp)
        {
            // Both overloads build the same line through LineUtils.NewLine; any exception,
            // including unset P0 or P1 after the parameterless constructor, gives null.
            try
            {
                return LineUtils.NewLine(P0.XYZ, P1.XYZ, true );
            }
            catch
            {
            }
            return null;
        }
        public Autodesk.Revit.DB.Line GetGeometryLine(Document doc)
        {
            try
            {
                return LineUtils.NewLine(P0.XYZ, P1.XYZ, true);
            }
            catch
            {
            }
            return null;
        }
    }
}
