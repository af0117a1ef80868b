/*
 * Lets hash-based collections treat lines as equal when LineUtils.AreLinesEqual finds matching end
 * points within tolerance, whichever direction each line runs.
 */
namespace NordeMex.Geometry
{
    using Autodesk.Revit.DB;
    using System.Collections.Generic;

    public class LineComparer : IEqualityComparer<Line>
    {
        public bool Equals(Line x, Line y)
        {
            return LineUtils.AreLinesEqual(x, y);
        }

        public int GetHashCode(Line obj)
        {
            try
            {
                // XOR of the two end-point string hashes gives a line and its reverse the same
                // hash.
                return CurveUtils.GetEndPoint(obj, 0).ToString().GetHashCode() ^ CurveUtils.GetEndPoint(obj, 1).ToString().GetHashCode();
            }
            catch
            {
            }
            return obj.GetHashCode();
        }
    }
}
