using System.Globalization;

namespace FenveRex.Extentions.Calculate.Heating
{
    /// <summary>
    /// Reads a parameter's shown value as a plain number (its "physical" value).
    /// </summary>
    public static class FlatValue
    {
        /// <summary>
        /// The number the text starts with (invariant or current culture, units after it ignored); null where the
        /// text holds none.
        /// </summary>
        public static double? GetPhysicalValues(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            string number = value.Trim().Split(' ')[0];
            double result;
            if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out result)
                || double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
                return result;
            return null;
        }
    }
}
