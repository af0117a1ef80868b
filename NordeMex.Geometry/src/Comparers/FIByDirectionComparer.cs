/*
 * Orders elements by the midpoint of their location curve along a direction, delegating the point
 * test to XYZ_ByDirectionComparer. Any exception while getting a curve or its midpoint returns 0,
 * so such an element compares equal to anything it meets.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    // Compare elements by their location curve according one direction.
    public class FIByDirectionComparer : IComparer<Element>
    {
        #region Private
        private XYZ_ByDirectionComparer _xyzComparer = null;

        #endregion
        #region Public
        public FIByDirectionComparer(XYZ direction, Document doc)
        {
            _xyzComparer = new XYZ_ByDirectionComparer(direction, doc);
        }
        public int Compare(Element x, Element y)
        {
            try
            {
                return _xyzComparer.Compare(CurveUtils.GetMiddlePointOfCurve(LocationUtils.GetLocationCurveCurve(x)), CurveUtils.GetMiddlePointOfCurve(LocationUtils.GetLocationCurveCurve(y)));
            }
            catch { }
            return 0;
        }
        #endregion
    }
}
