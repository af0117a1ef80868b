/*
 * Places annotation symbols in a view and adjusts a text note's width so it keeps the fewest lines
 * at the narrowest width. FixWidthToFit measures the height at 3.8 times the current width. It
 * then bisects toward the smallest width that keeps that height, and finally widens in 1% steps if
 * the result still wraps.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
    public class AnnotationUtils
    {
        /// <summary>
        /// Returns null when creation throws, in which case the error is logged, or when the new
        /// instance is not an AnnotationSymbol.
        /// </summary>
        public static AnnotationSymbol NewAnnotationSymbol(Document document, XYZ xyz, AnnotationSymbolType annotationSymbolType, View view)
        {
            AnnotationSymbol output = null;
            try
            {
                output = document.Create.NewFamilyInstance(xyz, annotationSymbolType, view) as AnnotationSymbol;
            }
            catch (System.Exception e)
            {
                DebugUtils.WriteLine(" NewAnnotationSymbol(Document DbDocument, XYZ xYZ, AnnotationSymbolType annotationSymbolType, View view)  ", e);
            }
            return output;
        }

        public static void FixWidthToFit(TextNote tn)
        {
            try
            {
                int iterationCount = 20;
                double backUP = tn.Width;
                double origeHeight = tn.Height;
                double initWidth = backUP * 3.8;
                tn.Width = initWidth;

                double maxHeight = tn.Height;

                // If widening to 3.8 times the width does not lower the height, the text is not
                // wrapping, so the original width is restored.
                if (DoubleUtilities.IsDoublesEqual(maxHeight, origeHeight))
                {
                    tn.Width = backUP;
                    return;
                }

                bool increase = true;
                double addOn = initWidth / 2;

                double subtract = initWidth / 4;

                // This is a bisection. For example, with an original width of 2, the first try is
                // 3.8 and the step is 1.9; the search moves up when the height exceeds maxHeight
                // and down otherwise, halving the step each time.
                for (int i = 0; i < iterationCount; i++)
                {
                    double newWidth = addOn;

                    tn.Width = newWidth;
                    if (tn.Height > maxHeight)
                        increase = true;
                    else
                        increase = false;

                    if (increase)
                    {
                        addOn += subtract;
                        subtract /= 2;
                    }
                    else
                    {
                        addOn -= subtract;
                        subtract /= 2;
                    }
                }

                // Bisection can stop just below the threshold width. Up to 31 growth steps of 1%
                // push it past that point.
                if (tn.Height > maxHeight)
                {
                    int infiniteLoopStopper = 0;
                    while (tn.Height > maxHeight && infiniteLoopStopper <= 30)
                    {
                        infiniteLoopStopper++;
                        tn.Width = tn.Width * 1.01;
                    }
                }
            }
            catch
            {

            }
        }
    }
}
