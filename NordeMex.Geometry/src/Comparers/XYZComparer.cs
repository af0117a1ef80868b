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
            // Almost-equal points give 0; every other pair is ordered by X, then Y, then Z.
            if (a1.IsAlmostEqualTo(b1))
                return 0;
            if (a1.X != b1.X)
                return a1.X.CompareTo(b1.X);
            if (a1.Y != b1.Y)
                return a1.Y.CompareTo(b1.Y);
            return a1.Z.CompareTo(b1.Z);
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
            if (this.point.X != otherVertex.point.X)
                return this.point.X.CompareTo(otherVertex.point.X);
            if (this.point.Y != otherVertex.point.Y)
                return this.point.Y.CompareTo(otherVertex.point.Y);
            return this.point.Z.CompareTo(otherVertex.point.Z);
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

            // Equality uses tolerance; the hash is the same for all points so Equals decides.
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
            // Same hash for every point, so tolerant Equals decides.
            return 0;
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
            // Tolerant equality paired with the constant hash below.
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
            return 0;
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
            return 0;
        }
    }
}
