/*
 * Orders points by their position along a direction. Each point is passed to
 * ProjectionUtils.GetPointProjected with an unbounded line through the origin, and the vector
 * between the two results is checked against the stored direction. The edge, element, curve, line
 * and point-pair comparers delegate to it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    public class XYZ_ByDirectionComparer : IComparer<XYZ>
    {
        private XYZ _direction = null;
        private Line _tstLine = null;

        public XYZ_ByDirectionComparer(XYZ direction, Document doc)
        {
            _direction = direction;
            _tstLine = LineUtils.NewLineUnbound(XYZ.Zero, direction);
        }
        public int Compare(XYZ x, XYZ y)
        {
            try
            {
                var p0 = ProjectionUtils.GetPointProjected(_tstLine, x);
                var p1 = ProjectionUtils.GetPointProjected(_tstLine, y);
                // -1 when y lies further along the direction than x; any other case gives 1, and
                // equal points give 0.
                if (p0.IsAlmostEqualTo(p1))
                    return 0;
                // Any exception during these steps falls to the final return of 0.
                if (VectorUtils.GetVector(p0, p1).IsAlmostEqualTo(_direction))
                    return -1;
                else return 1;

            }
            catch { }
            return 0;
        }
    }
}
