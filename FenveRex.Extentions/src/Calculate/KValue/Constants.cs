/*
 * Holds the thresholds in meters and the Revit parameter names the calculator uses to size each
 * layer walk, read materials and write its trace.
 */
using System;

namespace FenveRex.Extentions.Calculate.KValue
{
    public class Constants
    {
        /// <summary>
        /// Types wider than this search element_max_width_to_search from each face, and narrower
        /// types search half their width.
        /// </summary>
        public const double element_width_for_both_side_counting = 0.2;
        public const double element_max_width_to_search = 0.1;
        public const string SpecificHeat_ParameterName = "Csph";
        public const string KValue_Internal_ParameterName = "ki";
        public const string KValue_External_ParameterName = "ke";
        public const string Type_Comments_ParameterName = "Type Comments";
        public const string Rsi_ParameterName = "Rsi";
        public const string Rse_ParameterName = "Rse";
        public const string UCorected_ParameterName = "Uc-Value";
    }
}
