/*
 * Static helpers for doubles: culture-formatted strings, truncation toward zero at a fixed scale,
 * rounding to a step, tolerance comparison, min and max, separator-tolerant parsing and a
 * finiteness check. The methods are independent of each other and keep no state.
 */
using System;
using System.Linq;

namespace NordeMex.Utilities
{
    public static class DoubleUtilities
    {
        public static string ToStringWithDecimalPlaces(double d, int decimalPlaces)
        {
            // The standard "n" format uses the current culture and adds group separators, so
            // 1234.5 with 2 places gives "1,234.50" under en-US.
            return d.ToString("n" + decimalPlaces);
        }

        public static string ToStringWithZeroDecimals(this double value)
        {
            // This truncates to one decimal, and then the "0" format rounds to a whole number:
            // 2.78 → 27.8 → 27 → 2.7 → "3".
            return string.Format("{0:0}", Math.Truncate(value * 10) / 10);
        }

        public static double ZeroDecimals(double value)
        {
            // Keeps one decimal and drops the rest toward zero, so 2.78 → 2.7 and −2.78 → −2.7.
            return Math.Truncate(value * 10) / 10;
        }

        public static double InterpolateLinear(double x0, double y0, double x1, double y1, double x)
        {
            // Evaluates the line through (x0, y0) and (x1, y1). With (0, 0), (10, 100) and x = 2.5
            // the result is 25. Equal x0 and x1 divide by zero and give NaN or infinity.
            return y0 * (x - x1) / (x0 - x1) + y1 * (x - x0) / (x1 - x0);
        }

        public static double RoundTruncate(double value)
        {
            // The int cast drops digits beyond three decimals toward zero: 1.23456 → 1234 → 1.234.
            // The value times 1000 must fit in an int.
            return (int)(value * 1000) / 1000.0;
        }

        public static double RoundTruncateSplitWall(double value)
        {
            return value;
        }

        public static double RoundTruncate(double value, double decimals)
        {
            // Here decimals is a scale factor, not a digit count: 100 turns 1.239 into 123 and
            // then 1.23.
            return (int)(value * decimals) / decimals;
        }

        public static double RoundOff(double value, double decimals)
        {
            // Rounds to the nearest multiple of the step, with ties going to even: 37 with step 5
            // → 7.4 → 7 → 35, and 12.5 → 2.5 → 2 → 10. The step is cast to int in the
            // multiplication, so a step below 1 yields 0.
            var next = (int)Math.Round(value / decimals) * (int)decimals;
            return Convert.ToDouble(next);
        }

        public static bool IsDoublesEqual(this double d1, double d2)
        {
            // Values count as equal only when they are strictly less than 0.0001 apart, so 1.0 and
            // 1.0002 are not equal.
            if (Math.Abs(d1 - d2) < 0.0001)
            {
                return true;
            }
            else
                return false;
        }

        public static bool IsDoublesEqual(double d1, double d2, double treshold)
        {
            if (Math.Abs(d1 - d2) < treshold)
            {
                return true;
            }
            else
                return false;

        }

        public static double GetMax(params double[] list)
        {
            // Throws when the list is empty, whereas GetMin returns 0 in that case.
            return list.Max();
        }
        public static double GetMin(params double[] list)
        {
            try
            {
                return list.Min();
            }
            catch { }
            // This is reached when the list is empty or null.
            return 0;
        }

        public static bool TryParse(string value, out double result)
        {
            // Normalizes the text to invariant form before parsing. Commas are stripped when the
            // culture groups with them, and then the culture's decimal separator becomes a dot.
            // "1,234.5" under en-US becomes "1234.5", and "3,5" under de-DE becomes "3.5".
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
            {
                value = value.Replace(",", "");
            }
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".")
            {
                value = value.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            }
            // Float plus AllowThousands accepts signs, exponents, surrounding whitespace and
            // invariant group commas. The result is 0 when parsing fails.
            if (double.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsValid(double angleTan)
        {
            try
            {
                // Returns false for NaN and for either infinity; every finite value, including 0,
                // is valid.
                var wrongValue = double.IsInfinity(angleTan) || double.IsNaN(angleTan) ||
                double.IsNegativeInfinity(angleTan) || double.IsPositiveInfinity(angleTan);
                return !wrongValue;
            }
            catch { }
            return true;
        }
    }
}
