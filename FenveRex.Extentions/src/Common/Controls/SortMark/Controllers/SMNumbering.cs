/*
 * Numbers a list of elements in sort order. Each element's sort values are read once into a key
 * array, and the elements are stably ordered by those keys, level by level. A mark built from the
 * configuration's prefix, padded number, optional sub-number and suffix is then written to the
 * configured mark parameter. The nested comparer is used both to sort and to find elements with
 * equal keys, which share one number under sub-numbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls.SortMark.Config;

namespace FenveRex.Extentions.Common.Controls.SortMark.Controllers
{
    /// <summary>
    /// Sorts elements by the sort levels of a configuration and writes their marks.
    /// </summary>
    public class SMNumbering
    {
        /// <summary>
        /// Orders the elements by the configuration's sort levels (elements with equal values keep
        /// their order) and writes prefix, number (and sub-number) and suffix to the mark parameter.
        /// sortedElements: the elements in the order they were numbered.
        /// </summary>
        public static void SortMarkElements(List<Element> elements, SMConfig config, out List<Element> sortedElements)
        {
            var reader = new SMParameterReader(elements);
            // One list of linked documents is shared by every read.
            var linkedDocuments = new List<Document>();
            // Holds one value per sort level, in level order; the comparer relies on each array
            // having as many entries as config.SortParameters. A repeated element in the list
            // makes ToDictionary throw.
            var keys = elements.ToDictionary(e => e, e => config.SortParameters
                .Select(s => reader.GetParameterValueAsDBValue(e, s.Parameter, config, linkedDocuments)).ToArray());

            // OrderBy is stable, so elements whose keys compare equal keep their input order.
            sortedElements = elements.OrderBy(e => keys[e], new KeyComparer(config.SortParameters)).ToList();

            // Sub-numbering applies only when the configuration both allows it and asks for it.
            bool subNumbering = config.EnableSubNumbering && config.UseSubNumbering;
            int number = config.StartNumber;
            int subNumber = 0;
            object[] previousKey = null;
            var comparer = new KeyComparer(config.SortParameters);
            foreach (Element element in sortedElements)
            {
                object[] key = keys[element];
                string mark;
                if (subNumbering)
                {
                    // With Start 1, Step 2, Digits 3, prefix "A-", separator "." and keys K1, K1,
                    // K2, this gives A-001.1, A-001.2, A-003.1. Without sub-numbering the same
                    // elements get A-001, A-003, A-005.
                    if (previousKey != null && comparer.Compare(previousKey, key) == 0)
                    {
                        subNumber++;
                    }
                    else
                    {
                        // The first group keeps StartNumber; the number advances only when a new
                        // group starts.
                        if (previousKey != null)
                        {
                            number += config.Step;
                        }
                        subNumber = 1;
                    }
                    mark = config.Prefix + FormatNumber(number, config.Digits) + config.SubNumberSeparator + subNumber + config.Suffix;
                }
                else
                {
                    mark = config.Prefix + FormatNumber(number, config.Digits) + config.Suffix;
                    number += config.Step;
                }
                previousKey = key;
                SMParameterWriter.SetParameterValueFromDBValue(element, config.PredefinedParameters.ParameterSortMark, mark);
            }
        }

        private static string FormatNumber(int number, int digits)
        {
            // Pads with leading zeros to at least Digits (never fewer than 1) but never cuts: 7
            // with 3 digits gives "007", and 1234 stays "1234".
            return number.ToString().PadLeft(Math.Max(digits, 1), '0');
        }

        /// <summary>
        /// Compares the sort values level by level: missing values first, numbers as numbers, the
        /// rest as text; a descending level turns its order round.
        /// </summary>
        private class KeyComparer : IComparer<object[]>
        {
            private readonly List<SMSortParameter> _sortParameters;

            public KeyComparer(List<SMSortParameter> sortParameters)
            {
                _sortParameters = sortParameters;
            }

            public int Compare(object[] x, object[] y)
            {
                for (int i = 0; i < _sortParameters.Count; i++)
                {
                    int result = CompareValues(x[i], y[i]);
                    if (result != 0)
                    {
                        // Descending turns the sign round, which also puts missing values last on
                        // that level.
                        return _sortParameters[i].Descending ? -result : result;
                    }
                }
                return 0;
            }

            private static int CompareValues(object a, object b)
            {
                // Missing values (null or DBNull) sort before any present value and equal each
                // other.
                bool aMissing = a == null || a is DBNull;
                bool bMissing = b == null || b is DBNull;
                if (aMissing || bMissing)
                {
                    return aMissing == bMissing ? 0 : (aMissing ? -1 : 1);
                }
                // Only int and double count as numbers. A number against text, such as 2 against
                // "10", falls through to text comparison, where "10" sorts before "2".
                if (IsNumber(a) && IsNumber(b))
                {
                    return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
                }
                return StringComparer.InvariantCultureIgnoreCase.Compare(Convert.ToString(a), Convert.ToString(b));
            }

            private static bool IsNumber(object value)
            {
                return value is int || value is double;
            }
        }
    }
}
