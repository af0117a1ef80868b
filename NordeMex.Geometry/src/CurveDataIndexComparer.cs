/*
 * Compares CurveData items by Index alone, so hashed collections treat curves with equal indices
 * as duplicates.
 */
using System.Collections.Generic;

namespace NordeMex.Geometry
{
    public class CurveDataIndexComparer : IEqualityComparer<CurveData>
    {
        public bool Equals(CurveData x, CurveData y)
        {
            return x.Index.Equals(y.Index);
        }

        public int GetHashCode(CurveData obj)
        {
            // Hashes only Index, which keeps it consistent with Equals.
            return obj.Index.GetHashCode();
        }
    }

}
