/*
 * Defines shared finite bounds of minus and plus 1e18 for doubles.
 */
namespace NordeMex.Geometry
{
    public class Constants
    {
        public const double DOUBLE_MIN_VALUE = -1e18;
        public const double DOUBLE_MAX_VALUE = 1e18;
    }
}
