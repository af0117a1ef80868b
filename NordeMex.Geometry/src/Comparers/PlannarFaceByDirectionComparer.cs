using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    public class PlannarFaceByDirectionComparer : IComparer<PlanarFace>
    {
        /// <summary>
        /// Direction
        /// </summary>
        private XYZ _direction = null;

        /// <summary>
        /// TstLine
        /// </summary>
        private Line _tstLine = null;

        /// <summary>
        /// PlannarFaceByDirectionComparer
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="doc"></param>
        /// <param name="t"></param>
        public PlannarFaceByDirectionComparer(XYZ direction, Document doc, Transform t = null)
        {
            _direction = direction;
            if(t != null)
            {
                // The transform changes the direction used both for the line and in the test.
                _direction = t.Inverse.OfVector(_direction);
            }
            _tstLine = LineUtils.NewLineUnbound(XYZ.Zero, _direction);
        }

        /// <summary>
        /// Compare
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(PlanarFace x, PlanarFace y)
        {
            try
            {
                // Face origins are projected onto a line through the origin, so only their
                // position along the direction counts.
                var p0 = ProjectionUtils.GetPointProjected(_tstLine, x.Origin);
                var p1 = ProjectionUtils.GetPointProjected(_tstLine, y.Origin);
                // The vector from p0 to p1 is compared with the direction itself, so a non-unit
                // direction gives 1; coinciding origins give 0.
                if (p0.IsAlmostEqualTo(p1))
                    return 0;
                if (VectorUtils.GetVector(p0, p1).IsAlmostEqualTo(_direction))
                    return -1;
                else return 1;

            }
            catch { }
            return 0;
        }
    }

}
