/*
 * Holds a list of built-in Revit categories in one public field.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Serializations
{
    public class CategoryList
    {
        public List<BuiltInCategory> Categories;
    }
}
