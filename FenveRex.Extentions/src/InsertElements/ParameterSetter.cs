/*
 * Writes a number into a named parameter of a family instance, between GlobalTransaction start and
 * commit calls. One method converts the input from a caller-given display unit. The other reads
 * the input as already being in the parameter's own display unit. Both log and swallow any
 * exception, so the commit still runs.
 */
using System;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.InsertElements
{
    public class ParameterSetter
    {

        /// <summary>
        /// A null instance or a missing parameter changes nothing, yet the transaction is still
        /// started and committed when useTransaction is true.
        /// </summary>
        public static void WriteDoubleParameterToFamilyInstance(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue, bool useTransaction = true)
        {
            if (useTransaction)
                GlobalTransaction.StartTransaction();
            if (_fi != null)
            {
                try
                {
                    var depositParameter = ParameterUtils.GetParameter(_fi, parameterName);
                    if (depositParameter != null)
                    {
                        // The value goes from dut to internal units, then to the parameter's
                        // display unit and back to internal, so it passes through the parameter's
                        // own unit before Set.
                        var tmpValueInDoubleInternal = MyUnit.CovertToAPI(parameterValue, dut);
                        var tmpValueInCurrentDisplayUnit = MyUnit.CovertFromAPI(depositParameter.DisplayUnitType, tmpValueInDoubleInternal);
                        depositParameter.Set(MyUnit.CovertToAPI(tmpValueInCurrentDisplayUnit, depositParameter.DisplayUnitType));
                    }
                }
                catch (Exception e)
                {
                    DebugUtils.WriteLine(e);
                }
            }
            if (useTransaction)
                GlobalTransaction.CommitTransaction();
        }


        public static void WriteDoubleParameterToFamilyInstanceAsIs(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue)
        {
            GlobalTransaction.StartTransaction();
            if (_fi != null)
            {
                try
                {
                    var depositParameter = ParameterUtils.GetParameter(_fi, parameterName);
                    if (depositParameter != null)
                    {
                        // parameterValue is read in the parameter's display unit, so 250 on a
                        // millimetre parameter stores 250 mm whatever dut is.
                        depositParameter.Set(MyUnit.CovertToAPI(parameterValue, depositParameter.DisplayUnitType));
                    }
                }
                catch (Exception e)
                {
                    DebugUtils.WriteLine(e);
                }
            }
            GlobalTransaction.CommitTransaction();
        }
    }
}
