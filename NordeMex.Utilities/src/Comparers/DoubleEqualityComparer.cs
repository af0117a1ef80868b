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
        /// The hash is the same for every value, so two doubles this comparer calls equal always
        /// land in the same bucket and are then told apart by Equals.
        /// </summary>
        public int GetHashCode(double p)
        {
            return 0;
        }
    }
}
