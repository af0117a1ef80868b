/*
 * Resolves a structural type's width and height through BeamUtils, and finds a type of the same
 * family whose size matches a requested width and height. The static flags hold process-wide state
 * that FamilySymbolUtilities.GetOrCreateFamilyType reads and updates. CompareSteel selects how
 * strict the search is. ErrorMessageShownSteel and ErrorMessageShownSteelAndContinue record
 * whether the missing-type message has appeared and what the user answered. CurrentFrameHost
 * supplies the host element that the message names.
 */
using Autodesk.Revit.DB;
using System;
using System.Windows.Forms;
using FenveRex.Extentions.Utilities;
using Tallenex.Mui;
using FenveRex.Extentions.InsertElements;
using FenveRex.Extentions.Common;
using NordeMex.Geometry;
using NordeMex.ElementUtils;
using NordeMex.MepUtils;
using NordeMex.Utilities;


//  Общие правила:
//  
//  При передаче этих классов параметром использовать интерфейс  IDimensionManager
//  чтобы не нагружать учетные классы размерами. 
//  
//  Если добавляется новый размер, код для вычисления/предоставления значения этого размера 
//  определяется в новом классе который реализирует интерфейс IDimensionManager 



namespace FenveRex.Extentions.Utilities
{
    public class DimensionManager : IDimensionManager
    {
        /// <summary>
        /// When true, a size match must also agree with the initial type on bf, tf, "FM Type" and
        /// "FM Gauge", and GetOrCreateFamilyType reports a miss instead of duplicating a type.
        /// </summary>
        public static bool CompareSteel = false;
        /// <summary>
        /// Set to true by GetOrCreateFamilyType after the first missing-type message; while it
        /// stays true, later misses skip the message.
        /// </summary>
        public static bool ErrorMessageShownSteel = false;
        /// <summary>
        /// Holds the user's answer to that message: true only for Yes.
        /// </summary>
        public static bool ErrorMessageShownSteelAndContinue = false;
        /// <summary>
        /// Host whose family/type name, Id and Mark are appended to the missing-type message; null
        /// leaves that part out.
        /// </summary>
        public static HostObject CurrentFrameHost = null;
        #region IDimensionManager Members

        /// <summary>
        /// Width and height come from the same BeamUtils readers for every candidate, so required
        /// and found sizes are compared as the same quantity.
        /// </summary>
        public double GetWidthAPI(Element element)
        {
            return BeamUtils.GetBeamB(element);
        }

        public double GetHeightAPI(Element element)
        {
            return BeamUtils.GetBeamH(element);
        }

        public void SetWidthAPI(Element element, double valueAPI)
        {
            BeamUtils.SetBeamB(element, valueAPI);
        }

        public void SetHeightAPI(Element element, double valueAPI)
        {
            BeamUtils.SetBeamH(element, valueAPI);
        }

        public FamilySymbol FindFamilySymbolInFamily(FamilySymbol initialFs, double requiredWidthAPI, double requiredHeightAPI)
        {
            FamilySymbol fsFound = null;
            try
            {
                // The reference values are read once from the initial type before the loop; if any
                // read throws, the catch returns null before any candidate is checked.
                double bfInit = ParameterUtils.GetParameterValueAsDoubleNotNullable(initialFs, "bf");
                double tfInit = ParameterUtils.GetParameterValueAsDoubleNotNullable(initialFs, "tf");
                string TypeInit = ParameterUtils.GetParameterValueString(initialFs, "FM Type");
                string GaugeInit = ParameterUtils.GetParameterValueString(initialFs, "FM Gauge");
                foreach (FamilySymbol fs in initialFs.Family.Symbols)
                {
                    double width = GetWidthAPI(fs);
                    double height = GetHeightAPI(fs);
                    // Both sizes are compared with DoubleUtilities' tolerance-based equality
                    // rather than ==, so values that differ only by rounding still match.
                    if (DoubleUtilities.IsDoublesEqual(requiredWidthAPI, width) &&
                        DoubleUtilities.IsDoublesEqual(requiredHeightAPI, height))
                    {
                        //Проверка "типа двери" (фрейма) у металлического семейства
                        if (CompareSteel == false)
                        {
                            fsFound = fs;
                            break;
                        }
                            // In steel mode, a size match must also pass bf and tf (tolerance
                            // compare) and then FM Type and FM Gauge (exact string compare);
                            // failing any one moves on to the next candidate.
                            double bf = ParameterUtils.GetParameterValueAsDoubleNotNullable(fs, "bf");
                            if (DoubleUtilities.IsDoublesEqual(bf, bfInit))
                            {
                                double tf = ParameterUtils.GetParameterValueAsDoubleNotNullable(fs, "tf");
                                if (DoubleUtilities.IsDoublesEqual(tf, tfInit))
                                {
                                    string Type = ParameterUtils.GetParameterValueString(fs, "FM Type");
                                    if (Type == TypeInit)
                                    {
                                        string Gauge = ParameterUtils.GetParameterValueString(fs, "FM Gauge");
                                        if (Gauge == GaugeInit)
                                        {
                                            fsFound = fs;
                                            break;
                                        }
                                    }
                                }
                            }
                    }
                }
            }
            catch { }
            // An exception anywhere in the search is swallowed, and the result is then null, the
            // same as no match.
            return fsFound;
        }


        #endregion

    }
}
