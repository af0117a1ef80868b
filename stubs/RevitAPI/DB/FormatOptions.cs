// Stand-in for Revit's FormatOptions (Autodesk.Revit.DB): how values of one unit type are shown,
// that is the display unit and the rounding step (Accuracy, in the display unit; for feet and
// fractional inches it is in feet, e.g. 1/192 for 1/16").
namespace Autodesk.Revit.DB
{
    public class FormatOptions
    {
        internal FormatOptions(DisplayUnitType displayUnits, double accuracy)
        {
            DisplayUnits = displayUnits;
            Accuracy = accuracy;
        }

        public DisplayUnitType DisplayUnits { get; private set; }

        public double Accuracy { get; private set; }

        /// <summary>The rounding step, the same value as Accuracy.</summary>
        public double GetRounding()
        {
            return Accuracy;
        }

        internal FormatOptions Copy()
        {
            return new FormatOptions(DisplayUnits, Accuracy);
        }
    }
}
