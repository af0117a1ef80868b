using Autodesk.Revit.DB;

namespace FenveRex.UnitUtilities
{
    /// <summary>
    /// MyUnit's conversions called on the display unit itself (unit.CovertFromAPI(value)).
    /// </summary>
    public static class DisplayUnitTypeExtensions
    {
        /// <summary>
        /// The value in internal units (feet, square feet, ...) given in the display unit.
        /// </summary>
        public static double CovertFromAPI(this DisplayUnitType to, double value)
        {
            return MyUnit.CovertFromAPI(to, value);
        }
    }
}
