/*
 * Orders Revit edges by where their curve midpoints fall along a fixed direction, delegating the
 * point test to XYZ_ByDirectionComparer. An optional transform maps each midpoint before the
 * comparison, so edges from local instance geometry can be ordered in another coordinate system.
 * Any exception makes the pair compare equal.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    // Compare edges according to one direction.
    public class EdgeByDirectionComparer : IComparer<Edge>
    {
        #region Private
        private XYZ_ByDirectionComparer _xyzComparer = null;
        private Transform t;
        #endregion

        #region Public

        public EdgeByDirectionComparer(XYZ direction, Document doc, Transform t = null)
        {
            _xyzComparer = new XYZ_ByDirectionComparer(direction, doc);
            this.t = t;
        }
        public int Compare(Edge x, Edge y)
        {
            try
            {
                if (t == null)
                    return _xyzComparer.Compare(CurveUtils.GetMiddlePointOfCurve(x.AsCurve()), CurveUtils.GetMiddlePointOfCurve(y.AsCurve()));
                // Only the midpoints are transformed; the comparer's direction stays as given.
                return _xyzComparer.Compare(t.OfPoint(CurveUtils.GetMiddlePointOfCurve(x.AsCurve())), t.OfPoint(CurveUtils.GetMiddlePointOfCurve(y.AsCurve())));
            }
            catch { }
            return 0;
        }

        #endregion
    }
}
