/*
 * Groups a point, the elements found there and a numeric value, and turns that value into a force
 * in Revit internal units.
 */
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.Global;
using System.Windows.Forms;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class ElementsPointDouble
    {
        public List<Element> Elements;
        public XYZ Point;
        public double Value;

        public ElementsPointDouble()
        {
        }

        public ElementsPointDouble(XYZ point, List<Element> elements, double value)
        {
            Point = point;
            Elements = elements;
            Value = value;
        }

        public double GetWeight()
        {
            // The stored value is scaled by 0.01 and the result is read as kilonewtons, e.g. 250
            // becomes 2.5 kN before conversion.
            double hasY = Value * 0.01;
            hasY = UnitUtils.ConvertToInternalUnits(hasY, DisplayUnitType.DUT_KILONEWTONS);

            return hasY;
        }
    }
}
