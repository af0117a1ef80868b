/*
 * Treats two Revit categories as equal when both are non-null and share name and integer id;
 * hashing uses the id alone, so equal categories always hash alike.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;


namespace NordeMex.ElementUtils.Comparers
{
    public class CategoryComparision:IEqualityComparer<Category>
    {

        public bool Equals(Category x, Category y)
        {
            if (x != null && 
                y != null && 
                x.Name == y.Name &&
                x.Id.IntegerValue==y.Id.IntegerValue)
                return true;
            return false;
        }

        public int GetHashCode(Category cat)
        {
            return cat.Id.IntegerValue.GetHashCode();
        }
    }
}
