/*
 * The three curve shapes a regression can fit, as named values.
 */
namespace NordeMex.Utilities.Regression
{
    public enum RegressionType
    {
        Linear, Logarithmic, Power
    };


}
