using System.Collections.Generic;

namespace NordeMex.Utilities.Comparers
{
    public class DoubleEqualityComparer : IEqualityComparer<double>
    {
        /// <summary>
        /// Equality is delegated to DoubleUtilities.IsDoublesEqual, so two values that differ
        /// slightly can compare equal here.
        /// </summary>
        public bool Equals(double x, double y)
        {
            bool retval = false;
            if (DoubleUtilities.IsDoublesEqual(x, y))
                retval = true;
            return retval;
        }

        /// <summary>
        /// The hash comes from the exact bit value, so two doubles this comparer calls equal can
        /// still hash differently and land in different buckets.
        /// </summary>
        public int GetHashCode(double p)
        {
            int hCode = p.GetHashCode();
            return hCode;
        }
    }
}
