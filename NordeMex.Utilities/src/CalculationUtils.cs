/*
 * Computes 1.3·(w·h)^0.625 / (w+h)^0.25 from a width and a height. For example, w = h = 1 gives
 * 1.3 / 2^0.25 ≈ 1.093.
 */
using System;

namespace NordeMex.Utilities
{
    public class CalculationUtils
    {
        public static double GetEquivalentDiameterRec(double w, double h)
        {
            double equivalentD = 0;
            try
            {
                equivalentD = ((1.3) * (Math.Pow(w * h, 0.625) / Math.Pow(w + h, 0.25)));
            }
            catch
            {
                // The fallback returns the larger of the two inputs.
                if (w > h)
                {
                    return w;
                }
                return h;
            }
            return equivalentD;
        }
    }
}
