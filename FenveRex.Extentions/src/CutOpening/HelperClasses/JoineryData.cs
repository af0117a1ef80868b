/*
 * Holds three settings as public fields: an insulation thickness, an intersection offset tolerance
 * and an auto-join flag. They are set either one by one after the empty constructor or all at once
 * by the three-argument constructor.
 */
using Autodesk.Revit.DB;
namespace FenveRex.Extentions.CutOpening.HelperClasses
{
    public class JoineryData
    {
        public bool AutoJoin;
        public double InsulationThicknessByConfig;
        public double IntersectionOffsetTollerance;

        public JoineryData()
        {

        }

        public JoineryData(
        double insulationThicknessByConfiguration,
        double intersectionOffsetTollerance,
        bool autoJoin)
        {
            InsulationThicknessByConfig = insulationThicknessByConfiguration;
            IntersectionOffsetTollerance = intersectionOffsetTollerance;
            AutoJoin = autoJoin;
        }
    }
}
