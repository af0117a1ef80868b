namespace FenveRex.UnitUtilities
{
    using System;

    /// <summary>
    /// A fraction kept in lowest terms, with the sign on the numerator. MyUnit.MakeFraction uses it
    /// for the fractional part of inch text, for example 8/16 becomes 1/2.
    /// </summary>
    public class Fraction
    {
        public Fraction(long numerator, long denominator)
        {
            if (denominator == 0)
                throw new DivideByZeroException("A fraction's denominator cannot be 0.");

            long gcd = Gcd(Math.Abs(numerator), Math.Abs(denominator));
            if (denominator < 0)
                gcd = -gcd;
            Numerator = numerator / gcd;
            Denominator = denominator / gcd;
        }

        public long Numerator { get; private set; }

        public long Denominator { get; private set; }

        public override string ToString()
        {
            if (Denominator == 1)
                return Numerator.ToString();
            return Numerator + "/" + Denominator;
        }

        private static long Gcd(long a, long b)
        {
            while (b != 0)
            {
                long t = a % b;
                a = b;
                b = t;
            }
            return a;
        }
    }
}
