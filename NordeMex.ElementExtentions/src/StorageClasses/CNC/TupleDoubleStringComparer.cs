/*
 * Treats two (double, string) tuples as equal when their strings match exactly and their doubles
 * are equal under DoubleUtilities.IsDoublesEqual.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace NordeMex.ElementExtentions.StorageClasses.CNC
{
    class TupleDoubleStringComparer : IEqualityComparer<Tuple<double, string>>
    {
        public bool Equals(Tuple<double, string> x, Tuple<double, string> y)
        {
            // Handles same-instance and both-null pairs; past this point at most one side can be
            // null.
            if (object.ReferenceEquals(x, y))
                return true;
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                return false;
            return (x.Item2 == y.Item2) && (NordeMex.Utilities.DoubleUtilities.IsDoublesEqual(x.Item1, y.Item1));
        }
        /// <summary>
        /// Hashes only the string, since doubles within tolerance must share a hash code.
        /// </summary>
        public int GetHashCode(Tuple<double, string> obj)
        {
            // A null string hashes to 0, so all tuples with a null string share one bucket.
            return EqualityComparer<string>.Default.GetHashCode(obj.Item2);
        }
    }
}
