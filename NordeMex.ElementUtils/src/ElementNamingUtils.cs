/*
 * Picks and checks family type names by the suffix that each type's name carries after a
 * separator, and reads width and height strings for elements. findFamilyTypesHavingSeparator and
 * getEarliestSymbol both go through the FamilySymbols of a Family. Each one reduces every type
 * name through StringUtils and drops the types whose result is empty. isValidSymbol tests a
 * candidate against that list, and getEarliestSymbol ranks the list. GetNameDimensions is separate
 * from the suffix logic: it resolves the element's type and chooses whether the instance or the
 * type supplies the dimension strings. No state is kept between calls.
 */
#region Namespaces
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#endregion

namespace NordeMex.ElementUtils
{
    public class ElementNamingUtils
    {
        /// <summary>
        /// Returns false when the suffix list already holds symbolToCheck in all-lower or all-upper
        /// form, and true otherwise. Only those two casings are compared. For "Ab", a stored "ab"
        /// or "AB" matches but a stored "Ab" does not. Example: with the list ["a","b"], "B" is
        /// rejected through its lower form and "c" is accepted.
        /// </summary>
        public static bool isValidSymbol(string separator, string symbolToCheck, Family fam)
        {

            List<string> famSymbolsList = findFamilyTypesHavingSeparator(separator, fam);
            bool returnValue = true;
            if (famSymbolsList.Contains(symbolToCheck.ToLower()))
            {
                returnValue = false;
            }
            if (famSymbolsList.Contains(symbolToCheck.ToUpper()))
            {
                returnValue = false;
            }
            return returnValue;

        }

        /// <summary>
        /// The result keeps the order of _family.Symbols and can hold duplicates when two types
        /// give the same suffix. A family with no qualifying types yields an empty list, not null.
        /// </summary>
        public static List<string> findFamilyTypesHavingSeparator(string separator, Family _family )
        {
            List<string> symbolsList = new List<string>();
            string symbol = "";
            foreach (FamilySymbol symbolTemp in _family.Symbols)
            {
                symbol = NordeMex.Utilities.StringUtils.getSymbolsAfterSeparator(symbolTemp.Name, separator); 
                if (symbol != string.Empty)
                {
                    symbolsList.Add(symbol);
                }
                symbol = string.Empty;
            }
            return symbolsList;
        }

        /// <summary>
        /// Returns the suffix with the smallest rank. A numeric suffix ranks by its value, and an
        /// all-lower or all-upper suffix ranks by StringUtils' letter-to-number mapping. An empty
        /// separator, or an empty suffix list, returns "". The minimum starts at 1000, so only
        /// ranks below 1000 can win. If none does, loweSymbolIndex stays 0 and the first suffix
        /// found is returned. Example: with ["3","1"], "3" sets the minimum to 3, then "1" replaces
        /// it, and "1" is returned.
        /// </summary>
        public static string getEarliestSymbol(string separator, Family _family )
        {
            List<string> symbolsList = new List<string>();
            int loweSymbolIndex = 0;

            if (separator != "")
            {
                string symbol="";
                foreach (FamilySymbol symbolTemp in _family.Symbols)
                {
                    symbol = NordeMex.Utilities.StringUtils.getSymbolsAfterSeparator(symbolTemp.Name, separator); 
                    if (symbol != string.Empty)
                    {
                        symbolsList.Add(symbol);
                    }
                    symbol = string.Empty;
                }

                int candidatenew = 1000;

                int alphbetNum;

                foreach (string symbolStr in symbolsList)
                {
                    bool isNum = false;
                    int dummyValue = 0;

                    // Convert.ToInt32 throws FormatException for text such as "b". That is the
                    // ordinary path for letter suffixes, so the exception is only logged and isNum
                    // stays false.
                    try
                    {
                        dummyValue = Convert.ToInt32(symbolStr);
                        isNum = true;
                    }
                    catch (System.FormatException formatException)
                    {
                        NordeMex.DebugUtilities.DebugUtils.WriteLine(formatException);
                    }

                    if (isNum == true)
                    {
                        alphbetNum = dummyValue;

                        // A number that becomes the new minimum skips the letter tests through
                        // continue. A number that does not still falls through to IsLower and
                        // IsUpper, which decide whether it gets ranked again.
                        if (alphbetNum < candidatenew)
                        {
                            // IndexOf gives the first occurrence, so with duplicate suffixes the
                            // earliest position is kept; the string returned is the same either
                            // way.
                            loweSymbolIndex = symbolsList.IndexOf(symbolStr);
                            candidatenew = alphbetNum;
                            continue;
                        }
                    }

                    if (NordeMex.Utilities.StringUtils.IsLower(symbolStr) == true)
                    {
                        alphbetNum = NordeMex.Utilities.StringUtils.LetterToNumberLower(symbolStr);

                        if (alphbetNum < candidatenew)
                        {
                            loweSymbolIndex = symbolsList.IndexOf(symbolStr);
                            candidatenew = alphbetNum;
                        }
                    }
                    else if (NordeMex.Utilities.StringUtils.IsUpper(symbolStr) == true)
                    {
                        alphbetNum = NordeMex.Utilities.StringUtils.LetterToNumber(symbolStr);

                        if (alphbetNum < candidatenew)
                        {
                            loweSymbolIndex = symbolsList.IndexOf(symbolStr);
                            candidatenew = alphbetNum;
                        }
                    }
                }

                // This check runs after the loop, so the final indexing never runs on an empty
                // list.
                if (symbolsList.Count == 0)
                {
                    return "";
                }
            }
            else
            {
                return "";
            }

            return symbolsList[loweSymbolIndex];
        }

        /// <summary>
        /// Writes the element's width and height display strings into the two ref arguments, and
        /// every path assigns both. For a FamilySymbol, fs is the element itself, so the instance
        /// and type reads come from the same element. For a FamilyInstance, the instance values are
        /// tried first and the type values are the fallback. Any other element is read directly.
        /// </summary>
        public static void GetNameDimensions(Element element, ref string stringWidth, ref string stringHeight)
        {
            FamilySymbol fs = null;
            if (element is FamilySymbol)
            {
                fs = element as FamilySymbol;
            }

            if (element is FamilyInstance)
            {
                FamilyInstance fi = element as FamilyInstance;
                fs = fi.Symbol;
            }



            if (fs != null)
            {
                string stringWidthMark = (ParameterUtils.GetParameter(element, BuiltInParameter.FAMILY_WIDTH_PARAM)).AsValueString();
                string stringHeightMark = (ParameterUtils.GetParameter(element, BuiltInParameter.FAMILY_HEIGHT_PARAM)).AsValueString();

                string stringWidthProp = (ParameterUtils.GetParameter(fs as Element, BuiltInParameter.FAMILY_WIDTH_PARAM)).AsValueString();
                string stringHeightProp = (ParameterUtils.GetParameter(fs as Element, BuiltInParameter.FAMILY_HEIGHT_PARAM)).AsValueString();

                // A width shown as zero, written "0.0", "0,0" or "0" to cover either decimal
                // notation, sends both strings to the type values. Height follows width's choice.
                // Example: instance width "0" and height "2100" means the type's width and height
                // are returned, and the 2100 is ignored.
                if ((stringWidthMark == "0.0") || (stringWidthMark == "0,0") || (stringWidthMark == "0"))
                {
                    stringWidth = stringWidthProp;
                    stringHeight = stringHeightProp;
                }
                else
                {
                    stringWidth = stringWidthMark;
                    stringHeight = stringHeightMark;
                }
            }
            else
            {
                stringWidth = (ParameterUtils.GetParameter(element, BuiltInParameter.FAMILY_WIDTH_PARAM)).AsValueString();
                stringHeight = (ParameterUtils.GetParameter(element, BuiltInParameter.FAMILY_HEIGHT_PARAM)).AsValueString();

            }
        }

    }
}
