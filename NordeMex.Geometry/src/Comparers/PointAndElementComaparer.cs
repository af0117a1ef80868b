/*
 * Orders point-and-face pairs by their point alone along a direction; the face in Item2 never
 * affects the result. The point test is delegated to XYZ_ByDirectionComparer.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    public class PointAndElementComaparer : IComparer<Tuple<XYZ, Face>>
    {
        /// <summary>
        /// XYZ_ByDirectionComparer
        /// </summary>
        XYZ_ByDirectionComparer _xyzComparer = null;

        /// <summary>
        /// PointAndElementComaparer
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="doc"></param>
        public PointAndElementComaparer(XYZ direction, Document doc)
        {
            _xyzComparer = new XYZ_ByDirectionComparer(direction, doc);
        }

        /// <summary>
        /// Compare
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(Tuple<XYZ, Face> x, Tuple<XYZ, Face> y)
        {
            try
            {
                // Any exception, such as one from a null tuple, is swallowed and the pair compares
                // equal.
                return _xyzComparer.Compare(x.Item1, y.Item1);
            }
            catch { }
            return 0;
        }
    }

}
