using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    /// <summary>
    /// Compare line according one direction.
    /// </summary>
    public class LineByDirectionComparer : IComparer<Line>
    {
        #region Private


        /// <summary>
        /// Lines are ranked by where their midpoints fall along the direction.
        /// </summary>
        private XYZ_ByDirectionComparer _xyzComparer = null;
        #endregion

        #region Public

        /// <summary>
        /// LineByDirectionComparer
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="doc"></param>
        public LineByDirectionComparer(XYZ direction, Document doc)
        {
            _xyzComparer = new XYZ_ByDirectionComparer(direction, doc);
        }

        /// <summary>
        /// Compare
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(Line x, Line y)
        {
            try
            {
                // Any exception, such as a null line, makes the two lines compare as equal.
                return _xyzComparer.Compare(CurveUtils.GetMiddlePointOfCurve(x), CurveUtils.GetMiddlePointOfCurve(y));
            }
            catch { }
            return 0;
        }
        #endregion
    }
}
