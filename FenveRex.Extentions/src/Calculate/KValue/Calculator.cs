/*
 * Computes two per-type sums for a Revit host type by walking its compound-structure layers from
 * each face, and writes a trace of the arithmetic into the type's comments. CalculateType chooses
 * how deep each walk may go from the total width. It then runs GetInternalKValue and
 * GetExternalKValue in that order, and both append to one debug string passed by ref. Each walk
 * adds specific heat times density times thickness per layer until insulation, the search depth or
 * a failed lookup stops it. debugDouble formats the numbers for that trace.
 */
using System;
using System.Collections.Generic;

namespace FenveRex.Extentions.Calculate.KValue
{
    using Autodesk.Revit.DB;
    using NordeMex.ElementUtils;
    using FenveRex.UnitUtilities;

    public class Calculator
    {
        /// <summary>
        /// Returns false only when the type is not a HostObjAttributes or has no compound
        /// structure. Once the layers are walked it returns true even if either side stopped early.
        /// Both out values start at zero, so they are set on every path.
        /// </summary>
        public static bool CalculateType(ElementType elementType, out double Cexternal, out double Cinternal, Document document)
        {
            Cinternal = 0;
            Cexternal = 0;
            string debug = "";
            // A null elementType also fails this test and returns false.
            if (!(elementType is HostObjAttributes))
            {
                return false;
            }

            HostObjAttributes type = elementType as HostObjAttributes;
            if (type == null)
            {
                return false;
            }

            CompoundStructure oStructure = type.GetCompoundStructure();
            if (oStructure == null)
            {
                return false;
            }

            double width = oStructure.GetWidth();
            // Layer widths are also converted to meters inside the walks, so the thresholds and
            // search depths from Constants are compared in meters.
            width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, width);

            double searchMax = Constants.element_max_width_to_search;

            // Thick types walk a fixed depth from each face, while thinner ones split their width
            // so the two walks don't overlap. For example, a 0.30 m type searches 0.1 m per side,
            // and a 0.15 m type searches 0.075 m per side.
            if (width > Constants.element_width_for_both_side_counting)
            {
                GetInternalKValue(oStructure, searchMax, document, ref debug, out Cinternal);
                debug += " = " + Cinternal;
                GetExternalKValue(oStructure, searchMax, document, ref debug, out Cexternal);
                debug += " = " + Cexternal;
            }
            else
            {
                double halfWidth = width / 2;
                GetInternalKValue(oStructure, halfWidth, document, ref debug, out Cinternal);
                debug += " = " + Cinternal;
                GetExternalKValue(oStructure, halfWidth, document, ref debug, out Cexternal);
                debug += " = " + Cexternal;
            }

            // The trace is appended to the existing comment text on every run, so repeated runs
            // keep lengthening it. Any exception from reading or setting the parameter is
            // swallowed and does not change the result.
            Parameter parameter = ParameterUtils.GetParameter(elementType, Constants.Type_Comments_ParameterName);
            if (parameter != null)
            {
                try
                {
                    string text = parameter.AsString();
                    parameter.Set(text + debug);
                }
                catch (Exception)
                {
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the layers from the last index toward the first and sums Csph times density times
        /// thickness into C. It returns false on a missing material or parameter, and C then keeps
        /// the sum of the layers already counted.
        /// </summary>
        private static bool GetInternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            debug += "\n Search Depth = " + debugDouble(searchDepth) + " " + Constants.KValue_Internal_ParameterName + " = ( ";
            double depthCounter = 0;
            C = 0;

            if (oStructure == null)
            {
                debug += " [no compound structure - exit]; ";
                return false;
            }
            IList<CompoundStructureLayer> layers = oStructure.GetLayers();
            // Walking in reverse is the only difference from GetExternalKValue, which starts at
            // index 0.
            for (int index = layers.Count - 1; index >= 0; index--)
            {
                CompoundStructureLayer layer = layers[index];
                if (layer.MaterialId == null)
                {
                    debug += " [no material - exit]; ";
                    return false;
                }
                // The first insulation layer ends the walk, so nothing past it is counted even
                // when search depth remains.
                if (layer.Function != MaterialFunctionAssignment.Insulation)
                {
                    double width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, layer.Width);
                    double Csph_p_cm = 0;
                    double densityMaterial = 0d;
                    Material material = CollectorUtils.GetElement(document, layer.MaterialId) as Material;
                    if (material == null)
                    {
                        debug += " [no such material - exit]; ";
                        return false;
                    }
                    Parameter pCsph = ParameterUtils.GetParameter(material, Constants.SpecificHeat_ParameterName);
                    if (pCsph == null)
                    {
                        debug += " [no Csph - exit]; ";
                        return false;
                    }
                    Parameter pDensity = ParameterUtils.GetParameter(material, BuiltInParameter.PHY_MATERIAL_PARAM_STRUCTURAL_DENSITY);
                    if (pDensity == null)
                    {
                        debug += " [no density - exit]; ";
                        return false;
                    }
                    // A parameter that exists but holds no double value leaves its factor at zero.
                    // The layer still uses up depth but adds nothing to C.
                    if (pDensity != null && pDensity.StorageType == StorageType.Double && pDensity.HasValue)
                    {
                        densityMaterial = pDensity.AsDouble();
                        densityMaterial = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, densityMaterial);
                        // Dividing by 0.01 multiplies by 100, so a density of 2000 becomes 200000.
                        densityMaterial = densityMaterial / 0.01;
                    }
                    if (pCsph != null && pCsph.StorageType == StorageType.Double && pCsph.HasValue)
                    {
                        Csph_p_cm = pCsph.AsDouble();
                    }
                    // Layers that fit whole are counted in full, and the first layer that crosses
                    // the limit counts only the part up to searchDepth. With a depth of 0.1 and
                    // layers of 0.06 then 0.08, the first adds 0.06 and the second adds only 0.04
                    // before returning.
                    if (width + depthCounter <= searchDepth)
                    {
                        depthCounter += width;
                        C += Csph_p_cm * densityMaterial * width;
                        debug += "(" + debugDouble(Csph_p_cm) + " * " + debugDouble(densityMaterial) + "*"+ debugDouble(width) +") + ";
                    }
                    else
                    {
                        double subwidth = searchDepth - depthCounter;
                        C += Csph_p_cm * densityMaterial * subwidth;
                        debug += "(" + debugDouble(Csph_p_cm) + " * " + debugDouble(densityMaterial) + "*" + debugDouble(subwidth) + ") )";
                        return true;
                    }
                }
                else
                {
                    debug += " )";
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Mirrors GetInternalKValue but walks from index 0 upward, with the same stop rules,
        /// partial last layer and trace format.
        /// </summary>
        private static bool GetExternalKValue(CompoundStructure oStructure, double searchDepth, Document document, ref string debug, out double C)
        {
            debug += "\n Search Depth = " + debugDouble(searchDepth) + " "+ Constants.KValue_External_ParameterName + " = ( ";
            double depthCounter = 0;
            C = 0;
            if (oStructure == null)
            {
                debug += " [no compound structure - exit]; ";
                return false;
            }
            IList<CompoundStructureLayer> layers = oStructure.GetLayers();
            for (int index = 0; index < layers.Count; index++)
            {
                CompoundStructureLayer layer = layers[index];
                if (layer.MaterialId == null)
                {
                    debug += " [no material - exit]; ";
                    return false;
                }
                if (layer.Function != MaterialFunctionAssignment.Insulation)
                {
                    double width = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, layer.Width);
                    double Csph_p_cm = 0;
                    double densityMaterial = 0d;
                    Material material = CollectorUtils.GetElement(document, layer.MaterialId) as Material;
                    if (material == null)
                    {
                        debug += " [no such material - exit]; ";
                        return false;
                    }
                    Parameter pCsph = ParameterUtils.GetParameter(material, Constants.SpecificHeat_ParameterName);
                    if (pCsph == null)
                    {
                        debug += " [no Csph - exit]; ";
                        return false;
                    }
                    Parameter pDensity = ParameterUtils.GetParameter(material, BuiltInParameter.PHY_MATERIAL_PARAM_STRUCTURAL_DENSITY);
                    if (pDensity == null)
                    {
                        debug += " [no density - exit]; ";
                        return false;
                    }
                    if (pDensity != null && pDensity.StorageType == StorageType.Double && pDensity.HasValue)
                    {
                        densityMaterial = pDensity.AsDouble();
                        densityMaterial = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, densityMaterial);
                        densityMaterial = densityMaterial / 0.01;
                    }
                    if (pCsph != null && pCsph.StorageType == StorageType.Double && pCsph.HasValue)
                    {
                        Csph_p_cm = pCsph.AsDouble();
                    }
                    if (width + depthCounter <= searchDepth)
                    {
                        depthCounter += width;
                        C += Csph_p_cm * densityMaterial * width;
                        debug += "(" + debugDouble(Csph_p_cm) + " * " + debugDouble(densityMaterial) + "*" + debugDouble(width) + ") + ";
                    }
                    else
                    {
                        double subwidth = searchDepth - depthCounter;
                        C += Csph_p_cm * densityMaterial * subwidth;
                        debug += "(" + debugDouble(Csph_p_cm) + " * " + debugDouble(densityMaterial) + "*" + debugDouble(subwidth) + ") )"; 
                        return true;
                    }
                }               
                else
                {
                    debug += " )";
                    return true;
                }
            }
            return true;
        }
        /// <summary>
        /// Rounding to ten places and printing as a decimal keeps the trace in plain fixed
        /// notation.
        /// </summary>
        public static string debugDouble(double dbl)
        {
            decimal dec = (decimal)Math.Round(dbl,10);
            return dec.ToString();
        }
    }
}
