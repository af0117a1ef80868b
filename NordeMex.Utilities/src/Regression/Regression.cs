/*
 * Fits a straight line by least squares. The list overload returns the intercept and the slope.
 * The logarithmic and power variants take logarithms of the caller's points in place before
 * handing them to it, so their fitted line is in log space.
 */
using System;
using System.Collections.Generic;

namespace NordeMex.Utilities.Regression
{
    public class Regression
    {
        //Functions to calculate x-values/y-values based on initial data range using linear regression.
        public static void LinearRegression()
        {
            double[] Y_list = new double[15];//Where the Y's are stored
            Y_list[0] = 4.8;
            Y_list[1] = 4.8;
            Y_list[2] = 4.5;
            Y_list[3] = 3.9;
            Y_list[4] = 4.4;
            Y_list[5] = 3.6;
            Y_list[6] = 3.6;
            Y_list[7] = 2.9;
            Y_list[8] = 3.5;
            Y_list[9] = 3.0;
            Y_list[10] = 2.5;
            Y_list[11] = 2.2;
            Y_list[12] = 2.6;
            Y_list[13] = 2.1;
            Y_list[14] = 2.2;
            //temp holders
            double avg_x = 0f;
            double avg_y = 0f;
            for (int count = 0; count < Y_list.Length; count++)
            {
                avg_x += count;
                avg_y += Y_list[count];
            }
            avg_x /= Y_list.Length;
            avg_y /= Y_list.Length;
            //holders as we calculate
            double numerator = 0f;
            double denominator = 0f;
            for (int count = 0; count < Y_list.Length; count++)
            {
                numerator += (count - avg_x) * (Y_list[count] - avg_y);
                denominator += Math.Pow((count - avg_x), 2);
            }
           // The slope is Σ(x−x̄)(y−ȳ) over Σ(x−x̄)², the same least-squares slope the list
           // overload computes.
           double slope = numerator / denominator;
        }

        /// <summary>
        /// Returns the intercept in X and the slope in Y. For (0,1), (1,3), (2,5) the sums are n =
        /// 3, Σx = 3, Σy = 9, Σx² = 5 and Σxy = 13. The denominator is 15 − 9 = 6, the intercept
        /// (45 − 39)/6 = 1 and the slope (39 − 27)/6 = 2, so y = 1 + 2x.
        /// </summary>
        public static RegressionPoint LinearRegression(List<RegressionPoint> dataPoints, out bool sucsessfullyCalculated)
        {
            sucsessfullyCalculated = true;
            int i = 0;
            double xSum = 0, ySum = 0, sumPXSquared = 0, sumPxPy = 0, nSumPXSquared = 0; ;

            // Calculate sum
            RegressionPoint coefficients = new RegressionPoint(0, 0);
            for (i = 0; i < dataPoints.Count; i++)
            {
                xSum += dataPoints[i].X;
                ySum += dataPoints[i].Y;
                sumPXSquared += dataPoints[i].X * dataPoints[i].X;
                sumPxPy += dataPoints[i].X * dataPoints[i].Y;
            }
            // Calculate slope and y-intercept using above result
            nSumPXSquared = dataPoints.Count * sumPXSquared - xSum * xSum;
            coefficients.X = (ySum * sumPXSquared - sumPxPy * xSum) / nSumPXSquared;
            coefficients.Y = (dataPoints.Count * sumPxPy - ySum * xSum) / nSumPXSquared;

            // The denominator equals n times the spread of x, so it is zero for an empty list or
            // when all x values are equal. The divisions above then give NaN or infinity, which
            // are replaced by 0 and reported as a failed fit.
            if (nSumPXSquared == 0)
            {
                coefficients.X = 0;
                coefficients.Y = 0;
                sucsessfullyCalculated = false;
            }
            return coefficients;
        }

        /// <summary>
        /// Fits y = a + b·ln x by replacing each X with ln X in the caller's own points. An x of 0
        /// gives −infinity and a negative x gives NaN.
        /// </summary>
        public static RegressionPoint LogarithmicRegression(List<RegressionPoint> dataPoints, out bool sucsessfullyCalculated)
        {
            foreach (RegressionPoint p in dataPoints)
            {
                p.X = Math.Log(p.X);
            }
            return LinearRegression(dataPoints, out sucsessfullyCalculated);
        }
        /// <summary>
        /// Fits ln y = a + b·ln x, i.e. y = e^a·x^b, overwriting both coordinates of the caller's
        /// points. The returned X is ln of the coefficient, not the coefficient itself.
        /// </summary>
        public static RegressionPoint PowerRegression(List<RegressionPoint> dataPoints, out bool sucsessfullyCalculated)
        {
            foreach (RegressionPoint p in dataPoints)
            {
                p.X = Math.Log(p.X);
                p.Y = Math.Log(p.Y);
            }
            return LinearRegression(dataPoints, out sucsessfullyCalculated);
        }
    }
}
