/*
 * Keeps a Hermite spline as a periodic flag and a list of XYZPoint copies of its control points,
 * and rebuilds a Revit HermiteSpline from them on demand.
 */
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Global;
using NordeMex.Geometry;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class HermiteSplineLine
    {
        public bool IsPeriodic = false;
        public List<XYZPoint> ControlPoints = null;

        public HermiteSplineLine()
        {
        }

        public HermiteSplineLine(HermiteSpline hermiteSpline)
        {
            // A null spline or one without control points leaves the defaults: not periodic and
            // ControlPoints null.
            if (hermiteSpline != null && hermiteSpline.ControlPoints != null)
            {
                IsPeriodic = hermiteSpline.IsPeriodic;
                ControlPoints = new List<XYZPoint>();
                var points = hermiteSpline.ControlPoints;
                foreach (var point in points)
                {
                    ControlPoints.Add(new XYZPoint(point));
                }
            }
        }

        /// <summary>
        /// Turns each stored point back into an XYZ from its X, Y and Z; returns null when there
        /// are no control points.
        /// </summary>
        private IList<XYZ> GetXYZArray()
        {
            IList<XYZ> returnValue = null;
            if (ControlPoints != null)
            {
                returnValue = new List<XYZ>();
                foreach (XYZPoint point in ControlPoints)
                {
                    returnValue.Add(new XYZ(point.X, point.Y, point.Z));
                }
            }
            return returnValue;
        }

        public Autodesk.Revit.DB.HermiteSpline GetHermiteSpline(UIApplication uiApp)
        {
            IList<XYZ> xyzPoints = GetXYZArray();
            // Point order and periodicity are the ones captured at construction or set since.
            return HermiteSpline.Create(xyzPoints, IsPeriodic);
        }
    }
}
