/*
 * Declares the conductivity type enum inside EnergyParametersConstants. Its values are distinct
 * powers of two, so several types can be combined in one integer; for example, Area | Height gives
 * 9.
 */
namespace FenveRex.Extentions.Common
{
    using Autodesk.Revit.DB;

    public class EnergyParametersConstants
    {
        private string _buildingType = string.Empty;

        public EnergyParametersConstants() { }

        /// <summary>
        /// Element conductivity type
        /// 1 = Area
        /// 2 = Perimeter
        /// 4 = Length
        /// 8 = Height
        /// </summary>
        public enum ConductivityType2
        {
            Area = 1,
            Perimeter = 2,
            Length = 4,
            Height = 8
        };
    }
}
