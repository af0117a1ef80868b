/*
 * Builds lookups of Revit parameter types keyed by their display labels from LabelUtils, for
 * pickers that read data. GetGroupedParameterTypesByUnitGroup first builds a list of unit types,
 * each with its label, unit group and a name made from the parts of its enum name. It then files
 * each parameter type under the group of the unit type whose name matches, or under a group
 * guessed from its names. GetParameterTypesAndNames and GetParameterTypesDictionary return flat,
 * label-sorted views of the same parameter types, and GetUnitType maps a parameter type to its
 * unit type through a fixed switch. The methods are static and keep no state between calls; any
 * item that throws is dropped without a report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public partial class UnitTypeEnumerator
    {
        /// <summary>
        /// Returns unit group, then label, then parameter type. LoadClassification, Invalid and
        /// FamilyType are left out, as is any type whose label lookup throws. Within one group,
        /// when two parameter types share a label, only the first one seen is stored.
        /// </summary>
        public static Dictionary<UnitGroup, Dictionary<string, ParameterType>> GetGroupedParameterTypesByUnitGroup(Document doc)
        {
            // Filled only in the second loop, so a group key exists only if at least one parameter
            // type lands in it.
            Dictionary<UnitGroup, Dictionary<string, ParameterType>> groupedTypes = new Dictionary<UnitGroup, Dictionary<string, ParameterType>>();
            List<UnitType> utList = ParameterUtils.GetUniyTypesList();
            // Each tuple holds the display label, the unit type, its unit group, and a
            // space-joined name built from the enum name's parts after the first part.
            List<Tuple<string, UnitType, UnitGroup, string>> nPUCollectori = new List<Tuple<string, UnitType, UnitGroup, string>>();
            foreach (UnitType item in utList)
            {
                // Any exception from the name handling skips this unit type, so it can never be
                // matched below.
                try
                {
                    string utName = item.ToString();
                    // For UT_HVAC_Power the split gives ["UT", "HVAC", "Power"], and dropping
                    // index 0 removes the leading part before the first underscore.
                    var strList = utName.Split('_').ToList();
                    strList.RemoveAt(0);
                    string utNameFromParts = string.Empty;
                    // Every part gets a trailing space, so the example becomes "HVAC Power " with
                    // a space at the end.
                    strList.ForEach(s => utNameFromParts += s + " ");
                    try
                    {
                        // If either the label lookup or GetUnitGroup throws, the catch below keeps
                        // the unit type under its raw enum text and the Common group, so it can
                        // still be matched.
                        var label = LabelUtils.GetLabelFor(item);
                        nPUCollectori.Add(new Tuple<string, UnitType, UnitGroup, string>(label, item, UnitUtils.GetUnitGroup(item), utNameFromParts));
                    }
                    catch
                    {
                        nPUCollectori.Add(new Tuple<string, UnitType, UnitGroup, string>(item.ToString(), item, UnitGroup.Common, utNameFromParts));
                    }
                }
                catch
                {
                }
            }
            // The sort is by label, which decides which tuple FirstOrDefault returns later if two
            // unit types reduce to the same name.
            var final = nPUCollectori.OrderBy(c => c.Item1).ToList();
            nPUCollectori = final.ToList();

            var pTlist = ParameterUtils.GetParameterTypesList();
            foreach (ParameterType item in pTlist)
            {
                try
                {
                    // These three parameter types are skipped in all three lookup methods. The
                    // continue moves straight to the next parameter type.
                    switch (item)
                    {
                        case ParameterType.LoadClassification:
                        case ParameterType.Invalid:
                        case ParameterType.FamilyType:
                            continue;
                    }
                    var parameterTypesName = item.ToString();
                    string label = string.Empty;
                    // A parameter type with no readable label is dropped here, before any
                    // grouping, because the label is the key in the result.
                    try
                    {
                        label = LabelUtils.GetLabelFor(item);
                    }
                    catch
                    {
                        continue;
                    }
                    // Match is by exact string once the spaces added by the join are removed, so
                    // "HVAC Power " is compared as "HVACPower"; the else branch decides the group
                    // only when no unit type matches.
                    var ut = nPUCollectori.Where(w => w.Item4.Replace(" ", string.Empty).Equals(parameterTypesName)).FirstOrDefault();
                    // A matched unit type decides the group on its own, so the name rules in the
                    // else branch never override it.
                    if (ut != null)
                    {
                        if (!groupedTypes.ContainsKey(ut.Item3))
                        {
                            groupedTypes.Add(ut.Item3, new Dictionary<string, ParameterType>());
                        }
                        // A duplicate label in the same group keeps the first parameter type
                        // stored and drops the later one quietly.
                        if (!groupedTypes[ut.Item3].ContainsKey(label))
                        {
                            groupedTypes[ut.Item3].Add(label, item);
                        }
                    }
                    else
                    {
                        // The checks below run in order and each one can overwrite the last, so
                        // the last rule that matches wins. A name containing both "Piping" and
                        // "Electrical" ends up as Electrical. Only the HVAC test looks at the
                        // label; the other tests look at the enum name.
                        UnitGroup ug = UnitGroup.Common;
                        if (label.Contains("HVAC"))
                        {
                            ug = UnitGroup.HVAC;
                        }

                        // Both words are tested because "Piping" does not contain "Pipe".
                        if (parameterTypesName.Contains("Pipe") || parameterTypesName.Contains("Piping"))
                        {
                            ug = UnitGroup.Piping;
                        }

                        // Any enum name containing "Section" goes to Structural here, unless a
                        // later Electrical test or the switch below changes it.
                        if (parameterTypesName.Contains("Reinforcement") || parameterTypesName.Contains("Structural") || parameterTypesName.Contains("Section"))
                        {
                            ug = UnitGroup.Structural;
                        }

                        if (parameterTypesName.Contains("Electrical"))
                        {
                            ug = UnitGroup.Electrical;
                        }

                        // These named cases are applied last, so for these four types they win
                        // over every substring rule above.
                        switch (item)
                        {
                            case ParameterType.FixtureUnit:
                                ug = UnitGroup.Piping;
                                break;

                            case ParameterType.MassPerUnitLength:
                            case ParameterType.MomentOfInertia:
                            case ParameterType.WeightPerUnitLength:
                                ug = UnitGroup.Structural;
                                break;

                            case ParameterType.NumberOfPoles:
                                ug = UnitGroup.Electrical;
                                break;
                        }
                        // Groups are created on demand, the same way as in the matched branch.
                        if (!groupedTypes.ContainsKey(ug))
                        {
                            groupedTypes.Add(ug, new Dictionary<string, ParameterType>());
                        }
                        if (!groupedTypes[ug].ContainsKey(label))
                        {
                            groupedTypes[ug].Add(label, item);
                        }
                    }
                }
                catch
                {
                }
            }
            // Can be empty if every parameter type is skipped or fails.
            return groupedTypes;
        }

        /// <summary>
        /// Builds a list of label and parameter type pairs with the same skip rules as above.
        /// Duplicate labels are kept because the result is a list and not keyed by label.
        /// </summary>
        public static List<NameParameterType> GetParameterTypesAndNames()
        {
            List<NameParameterType> groupedTypes = new List<NameParameterType>();
            var pTlist = ParameterUtils.GetParameterTypesList();
            foreach (ParameterType item in pTlist)
            {
                try
                {
                    // The continue here and in the catch below moves on to the next parameter
                    // type; nothing is added for it.
                    switch (item)
                    {
                        case ParameterType.LoadClassification:
                        case ParameterType.Invalid:
                        case ParameterType.FamilyType:
                            continue;
                    }
                    string label = string.Empty;
                    try
                    {
                        label = LabelUtils.GetLabelFor(item);
                    }
                    catch
                    {
                        continue;
                    }
                    groupedTypes.Add(new NameParameterType(label, item));
                }
                catch
                {
                }
            }
            // The list is never null here. An empty list is returned as it is, and a non-empty one
            // is replaced by a copy sorted by Name.
            if (groupedTypes != null && groupedTypes.Count > 0)
            {
                groupedTypes = groupedTypes.OrderBy(k => k.Name).ToList();
            }
            return groupedTypes;
        }

        /// <summary>
        /// Maps each label to a parameter type. When labels repeat, the first parameter type in the
        /// ParameterUtils list keeps the key and later ones are ignored.
        /// </summary>
        public static Dictionary<string, ParameterType> GetParameterTypesDictionary()
        {
            Dictionary<string, ParameterType> groupedTypes = new Dictionary<string, ParameterType>();
            var pTlist = ParameterUtils.GetParameterTypesList();
            foreach (ParameterType item in pTlist)
            {
                try
                {
                    switch (item)
                    {
                        case ParameterType.LoadClassification:
                        case ParameterType.Invalid:
                        case ParameterType.FamilyType:
                            continue;
                    }
                    // The label is looked up twice. If the lookup throws, the outer catch skips
                    // the type, just like the explicit catch in the other methods.
                    if (!groupedTypes.ContainsKey(LabelUtils.GetLabelFor(item)))
                    {
                        groupedTypes.Add(LabelUtils.GetLabelFor(item), item);
                    }
                }
                catch
                {
                }
            }
            // Builds the result again from the entries sorted by label, so it is added in label
            // order instead of list order.
            if (groupedTypes != null && groupedTypes.Count > 0)
            {
                groupedTypes = groupedTypes.OrderBy(k => k.Key).ToDictionary(keyItem => keyItem.Key,
                                                            valItem => valItem.Value);
            }
            return groupedTypes;
        }

        /// <summary>
        /// Each listed parameter type maps to the unit type of the same name, with UT_ and
        /// underscores added between parts, such as HVACPowerDensity to UT_HVAC_Power_Density. This
        /// mapping is written out by hand and does not use the name matching in
        /// GetGroupedParameterTypesByUnitGroup.
        /// </summary>
        public static UnitType GetUnitType(ParameterType parameterType)
        {
            switch (parameterType)
            {
                // Placing default first does not change how the switch works. Any parameter type
                // not listed below, such as Text or YesNo if present, returns UT_Undefined.
                default:
                    return UnitType.UT_Undefined;
                case ParameterType.Number:
                    return UnitType.UT_Number;
                case ParameterType.Length:
                    return UnitType.UT_Length;
                case ParameterType.Area:
                    return UnitType.UT_Area;
                case ParameterType.Volume:
                    return UnitType.UT_Volume;
                case ParameterType.Angle:
                    return UnitType.UT_Angle;
                case ParameterType.Force:
                    return UnitType.UT_Force;
                case ParameterType.LinearForce:
                    return UnitType.UT_LinearForce;
                case ParameterType.AreaForce:
                    return UnitType.UT_AreaForce;
                case ParameterType.Moment:
                    return UnitType.UT_Moment;
                case ParameterType.HVACDensity:
                    return UnitType.UT_HVAC_Density;
                case ParameterType.HVACEnergy:
                    return UnitType.UT_HVAC_Energy;
                case ParameterType.HVACFriction:
                    return UnitType.UT_HVAC_Friction;
                case ParameterType.HVACPower:
                    return UnitType.UT_HVAC_Power;
                case ParameterType.HVACPowerDensity:
                    return UnitType.UT_HVAC_Power_Density;
                case ParameterType.HVACPressure:
                    return UnitType.UT_HVAC_Pressure;
                case ParameterType.HVACTemperature:
                    return UnitType.UT_HVAC_Temperature;
                case ParameterType.HVACVelocity:
                    return UnitType.UT_HVAC_Velocity;
                case ParameterType.HVACAirflow:
                    return UnitType.UT_HVAC_Airflow;
                case ParameterType.HVACDuctSize:
                    return UnitType.UT_HVAC_DuctSize;
                case ParameterType.HVACCrossSection:
                    return UnitType.UT_HVAC_CrossSection;
                case ParameterType.HVACHeatGain:
                    return UnitType.UT_HVAC_HeatGain;
                case ParameterType.ElectricalCurrent:
                    return UnitType.UT_Electrical_Current;
                case ParameterType.ElectricalPotential:
                    return UnitType.UT_Electrical_Potential;
                case ParameterType.ElectricalFrequency:
                    return UnitType.UT_Electrical_Frequency;
                case ParameterType.ElectricalIlluminance:
                    return UnitType.UT_Electrical_Illuminance;
                case ParameterType.ElectricalLuminousFlux:
                    return UnitType.UT_Electrical_Luminous_Flux;
                case ParameterType.ElectricalPower:
                    return UnitType.UT_Electrical_Power;
                case ParameterType.HVACRoughness:
                    return UnitType.UT_HVAC_Roughness;
                case ParameterType.ElectricalApparentPower:
                    return UnitType.UT_Electrical_Apparent_Power;
                case ParameterType.ElectricalPowerDensity:
                    return UnitType.UT_Electrical_Power_Density;
                case ParameterType.PipingDensity:
                    return UnitType.UT_Piping_Density;
                case ParameterType.PipingFlow:
                    return UnitType.UT_Piping_Flow;
                case ParameterType.PipingFriction:
                    return UnitType.UT_Piping_Friction;
                case ParameterType.PipingPressure:
                    return UnitType.UT_Piping_Pressure;
                case ParameterType.PipingTemperature:
                    return UnitType.UT_Piping_Temperature;
                case ParameterType.PipingVelocity:
                    return UnitType.UT_Piping_Velocity;
                case ParameterType.PipingViscosity:
                    return UnitType.UT_Piping_Viscosity;
                case ParameterType.PipeSize:
                    return UnitType.UT_PipeSize;
                case ParameterType.PipingRoughness:
                    return UnitType.UT_Piping_Roughness;
                case ParameterType.Stress:
                    return UnitType.UT_Stress;
                case ParameterType.UnitWeight:
                    return UnitType.UT_UnitWeight;
                case ParameterType.ThermalExpansion:
                    return UnitType.UT_ThermalExpansion;
                case ParameterType.LinearMoment:
                    return UnitType.UT_LinearMoment;
                case ParameterType.ForcePerLength:
                    return UnitType.UT_ForcePerLength;
                case ParameterType.ForceLengthPerAngle:
                    return UnitType.UT_ForceLengthPerAngle;
                case ParameterType.LinearForcePerLength:
                    return UnitType.UT_LinearForcePerLength;
                case ParameterType.LinearForceLengthPerAngle:
                    return UnitType.UT_LinearForceLengthPerAngle;
                case ParameterType.AreaForcePerLength:
                    return UnitType.UT_AreaForcePerLength;
                case ParameterType.PipingVolume:
                    return UnitType.UT_Piping_Volume;
                case ParameterType.HVACViscosity:
                    return UnitType.UT_HVAC_Viscosity;
                case ParameterType.HVACCoefficientOfHeatTransfer:
                    return UnitType.UT_HVAC_CoefficientOfHeatTransfer;
                case ParameterType.HVACAirflowDensity:
                    return UnitType.UT_HVAC_Airflow_Density;
                case ParameterType.Slope:
                    return UnitType.UT_Slope;
                case ParameterType.HVACCoolingLoad:
                    return UnitType.UT_HVAC_Cooling_Load;
                case ParameterType.HVACCoolingLoadDividedByArea:
                    return UnitType.UT_HVAC_Cooling_Load_Divided_By_Area;
                case ParameterType.HVACCoolingLoadDividedByVolume:
                    return UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume;
                case ParameterType.HVACHeatingLoad:
                    return UnitType.UT_HVAC_Heating_Load;
                case ParameterType.HVACHeatingLoadDividedByArea:
                    return UnitType.UT_HVAC_Heating_Load_Divided_By_Area;
                case ParameterType.HVACHeatingLoadDividedByVolume:
                    return UnitType.UT_HVAC_Heating_Load_Divided_By_Volume;
                case ParameterType.HVACAirflowDividedByVolume:
                    return UnitType.UT_HVAC_Airflow_Divided_By_Volume;
                case ParameterType.HVACAirflowDividedByCoolingLoad:
                    return UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load;
                case ParameterType.HVACAreaDividedByCoolingLoad:
                    return UnitType.UT_HVAC_Area_Divided_By_Cooling_Load;
                case ParameterType.WireSize:
                    return UnitType.UT_WireSize;
                case ParameterType.HVACSlope:
                    return UnitType.UT_HVAC_Slope;
                case ParameterType.PipingSlope:
                    return UnitType.UT_Piping_Slope;
                case ParameterType.Currency:
                    return UnitType.UT_Currency;
                case ParameterType.ElectricalEfficacy:
                    return UnitType.UT_Electrical_Efficacy;
                case ParameterType.ElectricalWattage:
                    return UnitType.UT_Electrical_Wattage;
                case ParameterType.ColorTemperature:
                    return UnitType.UT_Color_Temperature;
                case ParameterType.ElectricalLuminousIntensity:
                    return UnitType.UT_Electrical_Luminous_Intensity;
                case ParameterType.ElectricalLuminance:
                    return UnitType.UT_Electrical_Luminance;
                case ParameterType.HVACAreaDividedByHeatingLoad:
                    return UnitType.UT_HVAC_Area_Divided_By_Heating_Load;
                case ParameterType.HVACFactor:
                    return UnitType.UT_HVAC_Factor;
                case ParameterType.ElectricalTemperature:
                    return UnitType.UT_Electrical_Temperature;
                case ParameterType.ElectricalCableTraySize:
                    return UnitType.UT_Electrical_CableTraySize;
                case ParameterType.ElectricalConduitSize:
                    return UnitType.UT_Electrical_ConduitSize;
                case ParameterType.ReinforcementVolume:
                    return UnitType.UT_Reinforcement_Volume;
                case ParameterType.ReinforcementLength:
                    return UnitType.UT_Reinforcement_Length;
                case ParameterType.ElectricalDemandFactor:
                    return UnitType.UT_Electrical_Demand_Factor;
            }
        }
    }
}
