/*
 * A mutable X/Y pair used for data points and for the regressions' intercept-and-slope result;
 * ReggresionType has no members.
 */
namespace NordeMex.Utilities.Regression
{
    public class RegressionPoint
    {
        public double X = 0;
        public double Y = 0;
        public RegressionPoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public RegressionPoint()
        {

        }

    }
    public class ReggresionType
    {
    }
}
