/*
 * Compares Revit elements of one type by UniqueId, with two nulls equal and a single null unequal;
 * hashing that same UniqueId keeps equal elements in one bucket. One lazily created shared
 * instance exists per closed generic type, and GetHashCode throws on null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils
{
    public class ElementComparer<elementType> : IEqualityComparer<elementType> where elementType : Element
    {
        private static ElementComparer<elementType> _instance;
        public static ElementComparer<elementType> Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ElementComparer<elementType>();
                }
                return _instance;
            }
        }

        public bool Equals(elementType x, elementType y)
        {
            if (x != null && y != null)
            {
                return x.UniqueId.Equals(y.UniqueId);
            }
            else if (x == null && y == null)
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(elementType obj)
        {
            if (obj != null)
                return obj.UniqueId.GetHashCode();
            throw new Exception("GetHashCode obj is Null!");
        }
    }
}
