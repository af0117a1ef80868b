using System;
using System.Collections;
using System.Collections.Generic;

namespace NordeMex.Geometry.Comparers
{
    /// <summary>
    /// Compare XYZ;
    /// </summary>
    public class XYZComparer : IComparer
    {
        /// <summary>
        /// Compare
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        int IComparer.Compare(object a, object b)
        {
            var a1 = (Autodesk.Revit.DB.XYZ)a;
            var b1 = (Autodesk.Revit.DB.XYZ)b;
            // Almost-equal points give 0; every other pair gives 1 in both orders, so this does
            // not give a sort order.
            if (a1.IsAlmostEqualTo(b1))
                return 0;
            return 1;
        }
    }
   

    public class MyXYZ : IComparable, IEqualityComparer
    {
        /// <summary>
        /// XYZ
        /// </summary>
       public Autodesk.Revit.DB.XYZ point=null;

        /// <summary>
        /// MyXYZ
        /// </summary>
        /// <param name="_point"></param>
        public MyXYZ(Autodesk.Revit.DB.XYZ _point)
        {
            point = _point;
        }

        /// <summary>
        /// CompareTo
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // The argument must be a MyXYZ or the cast throws.
            MyXYZ otherVertex = (MyXYZ)obj;
            if (otherVertex.point.IsAlmostEqualTo(this.point))
                return 0;
            return 1;
        }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        bool IEqualityComparer.Equals(object b1, object b2)
        {
            MyXYZ bx1 = b1 as MyXYZ;
            MyXYZ bx2 = b2 as MyXYZ;

            // Equality uses tolerance while the hash uses the exact point, so almost-equal points
            // can land in different buckets.
            if (bx1.point.IsAlmostEqualTo(bx2.point))
                return true;
            return false;
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <param name="bx"></param>
        /// <returns></returns>
        int IEqualityComparer.GetHashCode(object bx)
        {
            // Hash of the wrapped point only.
            return ((MyXYZ)bx).point.GetHashCode();
        }
    }

    /// <summary>
    /// Compare XYZ;
    /// </summary>
    public class XYZIEqualityComparer : IEqualityComparer<Autodesk.Revit.DB.XYZ>
    {
        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public   bool Equals(Autodesk.Revit.DB.XYZ b1, Autodesk.Revit.DB.XYZ b2)
        {
            // Tolerant equality paired with the exact hash below.
            if (b1.IsAlmostEqualTo(b2))
                return true;
            return false;
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <param name="bx"></param>
        /// <returns></returns>
        public int GetHashCode(Autodesk.Revit.DB.XYZ bx)
        {
            // Points must hash the same to reach Equals in hashed collections.
            return bx.GetHashCode();
        }
    }

    /// <summary>
    /// Compare XYZ;
    /// </summary>
    public class XYZEqualityComparer : IEqualityComparer<Autodesk.Revit.DB.XYZ>
    {
        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public bool Equals(Autodesk.Revit.DB.XYZ b1, Autodesk.Revit.DB.XYZ b2)
        {
            if (b1.IsAlmostEqualTo(b2))
                return true;
            return false;
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <param name="bx"></param>
        /// <returns></returns>
        public int GetHashCode(Autodesk.Revit.DB.XYZ bx)
        {
            // Hashed lookups only call Equals for points whose hashes match.
            return bx.GetHashCode();
        }
    }
}
