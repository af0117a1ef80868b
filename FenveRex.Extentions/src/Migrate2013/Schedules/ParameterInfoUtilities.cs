/*
 * Copies ParameterInfo values into cells of a DataRow, converting each value to the column's type.
 * Both CopyFields overloads loop over a list and hand each item to the single-argument
 * SetValueByParameterInfo. That overload derives the column name from the ParameterInfo and
 * forwards to the three-argument form, which does the work. For double columns, the value is
 * converted from the ParameterInfo's unit to the display unit of the matching Revit parameter,
 * found through the element stored in the row's hidden element column.
 */
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    public static class ParameterInfoUtilities
    {
        public static void SetValueByParameterInfo(ref DataRow dr, ParameterInfo pi)
        {
            if (dr != null && pi != null)
            {
                SetValueByParameterInfo(ref dr, ParameterInfo.GetParameterInfoName(pi), pi);
            }

        }

        public static void SetValueByParameterInfo(ref DataRow dr, string columnName, ParameterInfo pi)
        {
            if (dr != null && pi != null)
            {
                ElementInfoCS elementInfo = null;
                try
                {
                    // The row may lack this column or hold something else in it; the indexer's
                    // exception or a failed cast leaves elementInfo null, and then doubles are
                    // written without unit conversion.
                    elementInfo = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                }
                catch
                {
                }
                // Columns missing from the table are skipped silently, and column types other than
                // string, double and int are left untouched.
                if (dr.Table.Columns.Contains(columnName))
                {
                    Type type = dr.Table.Columns[columnName].DataType;
                    if (type == typeof(string))
                    {
                        dr[columnName] = pi.Value;
                    }
                    else if (type == typeof(double))
                    {
                        double value = 0;
                        // Text that does not parse leaves the existing cell value as it is.
                        if (double.TryParse(pi.Value, out value))
                        {
                            if (elementInfo != null)
                            {
                                Autodesk.Revit.DB.Parameter newParameter = ParameterUtils.GetParameter(elementInfo.Element, pi.BuiltinParam);
                                if (newParameter == null)
                                {
                                    // Falls back to the element's type element when the parameter
                                    // is not found on the element itself.
                                    newParameter = ParameterUtils.GetParameter(ElementInfoUtils.GetObjectTypeAsElement(elementInfo.Element), pi.BuiltinParam);
                                }
                                if (newParameter != null)
                                {
                                    value = MyUnit.CovertBetweenValues(value, pi.DisplayUnitType, newParameter.DisplayUnitType);
                                }
                            }
                            dr[columnName] = value;
                        }
                    }
                    else if (type == typeof(int))
                    {
                        int value = 0;
                        if (int.TryParse(pi.Value, out value))
                        {
                            dr[columnName] = value;
                        }
                    }
                }
            }
        }


        public static void CopyFieldsByParametersOnlyNonExistingRefactored(ref DataRow dataRow, List<ParameterInfo> nonExistingParameters)
        {
            if (nonExistingParameters != null)
            {
                foreach (var pi in nonExistingParameters)
                {
                    SetValueByParameterInfo(ref dataRow, pi);
                }
            }
        }

        public static void CopyFieldsByParametersOnlyNonExistingRefactored(ref DataRow dataRow, List<ParameterInfo> paramWithoutColumns, List<ParameterInfo> allExportParameters)
        {
            // Any exception ends the loop quietly, keeping whatever cells were already written.
            try
            {
                if (paramWithoutColumns != null && allExportParameters != null)
                {
                    foreach (var nonExistP in paramWithoutColumns)
                    {
                        string nonExistingName = ParameterInfo.GetParameterInfoName(nonExistP);
                        // The match found in allExportParameters only decides whether to write;
                        // the value written still comes from nonExistP, matched by its derived
                        // name.
                        var p = allExportParameters.Find(x => ParameterInfo.GetParameterInfoName(x) == nonExistingName);
                        if (p != null)
                        {
                            SetValueByParameterInfo(ref dataRow, nonExistP);
                        }
                    }
                }
            }
            catch
            {
            }
        }



    }
}
