/*
 * Turns upper-case text names into values of Revit's ParameterType enumeration and supplies a
 * fixed, ordered list of Revit UnitType values. The two static methods share no state and need no
 * call order; each builds its result from constants on every call. GetParameterType returns its
 * match boxed as object, or null when the text names nothing it knows, so callers must test for
 * null before unboxing. NameParameterType is a separate holder that pairs a display name with an
 * already typed ParameterType.
 */
#region Namespaces
using System;
using System.Collections.Generic;
#endregion

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public partial class UnitTypeEnumerator
    {
        /// <summary>
        /// Looks up one Revit ParameterType by its text key, ignoring case, and returns it boxed as
        /// object so that an unknown key can yield null instead of throwing. For example
        /// "hvac_air_flow" is upper-cased to "HVAC_AIR_FLOW" and returns ParameterType.HVACAirflow,
        /// but "HVAC_AIRFLOW" with no inner underscore matches no case and returns null. A caller
        /// unboxing the result with a direct cast must check for null first, or the cast throws.
        /// </summary>
        public static object GetParameterType(string parameterType)
        {
            // Upper-casing here is what makes the keys case-insensitive. Every case label below is
            // written in upper case, so a label added in lower or mixed case could never match.
            // ToUpper follows the current culture's casing rules, and a null argument throws here
            // before any lookup.
            var pt = parameterType.ToUpper();
            // Keys are matched exactly, whole string against whole label, so leading or trailing
            // spaces in the input also fall through to the default branch.
            switch (pt)
            {
                    // Keys are words joined by underscores, and they do not always spell the enum
                    // member they map to. Look up a key by its label, not by the member name.
                    case "TEXT":
                    return Autodesk.Revit.DB.ParameterType.Text;
                case "INTEGER":
                    return Autodesk.Revit.DB.ParameterType.Integer;
                case "NUMBER":
                    return Autodesk.Revit.DB.ParameterType.Number;
                case "YESNO":
                    return Autodesk.Revit.DB.ParameterType.YesNo;
                case "LENGTH":
                    return Autodesk.Revit.DB.ParameterType.Length;
                case "AREA":
                    return Autodesk.Revit.DB.ParameterType.Area;
                case "VOLUME":
                    return Autodesk.Revit.DB.ParameterType.Volume;
                case "ANGLE":
                    return Autodesk.Revit.DB.ParameterType.Angle;
                case "HVAC_DENSITY":
                    return Autodesk.Revit.DB.ParameterType.HVACDensity;
                case "HVAC_ENERGY":
                    return Autodesk.Revit.DB.ParameterType.HVACEnergy;
                case "HVAC_FRICTION":
                    return Autodesk.Revit.DB.ParameterType.HVACFriction;
                case "HVAC_POWER":
                    return Autodesk.Revit.DB.ParameterType.HVACPower;
                case "HVAC_POWER_DENSITY":
                    return Autodesk.Revit.DB.ParameterType.HVACPowerDensity;
                case "HVAC_PRESSURE":
                    return Autodesk.Revit.DB.ParameterType.HVACPressure;
                case "HVAC_TEMPERATURE":
                    return Autodesk.Revit.DB.ParameterType.HVACTemperature;
                case "HVAC_VELOCITY":
                    return Autodesk.Revit.DB.ParameterType.HVACVelocity;
                case "HVAC_AIR_FLOW":
                    return Autodesk.Revit.DB.ParameterType.HVACAirflow;
                case "HVAC_DUCT_SIZE":
                    return Autodesk.Revit.DB.ParameterType.HVACDuctSize;
                case "HVAC_CROSS_SECTION":
                    return Autodesk.Revit.DB.ParameterType.HVACCrossSection;
                case "HVAC_HEAT_GAIN":
                    return Autodesk.Revit.DB.ParameterType.HVACHeatGain;
                case "ELECTRICAL_CURRENT":
                    return Autodesk.Revit.DB.ParameterType.ElectricalCurrent;
                case "ELECTRICAL_POTENTIAL":
                    return Autodesk.Revit.DB.ParameterType.ElectricalPotential;
                case "ELECTRICAL_FREQUENCY":
                    return Autodesk.Revit.DB.ParameterType.ElectricalFrequency;
                case "ELECTRICAL_ILLUMINANCE":
                    return Autodesk.Revit.DB.ParameterType.ElectricalIlluminance;
                case "ELECTRICAL_LUMINOUS_FLUX":
                    return Autodesk.Revit.DB.ParameterType.ElectricalLuminousFlux;
                case "ELECTRICAL_POWER":
                    return Autodesk.Revit.DB.ParameterType.ElectricalPower;
                case "HVAC_ROUGHNESS":
                    return Autodesk.Revit.DB.ParameterType.HVACRoughness;
                case "FORCE":
                    return Autodesk.Revit.DB.ParameterType.Force;
                case "LINEAR_FORCE":
                    return Autodesk.Revit.DB.ParameterType.LinearForce;
                case "AREA_FORCE":
                    return Autodesk.Revit.DB.ParameterType.AreaForce;
                case "MOMENT":
                    return Autodesk.Revit.DB.ParameterType.Moment;
                case "ELECTRICAL_APPARENT_POWER":
                    return Autodesk.Revit.DB.ParameterType.ElectricalApparentPower;
                case "ELECTRICAL_POWER_DENSITY":
                    return Autodesk.Revit.DB.ParameterType.ElectricalPowerDensity;
                case "PIPING_DENSITY":
                    return Autodesk.Revit.DB.ParameterType.PipingDensity;
                case "PIPING_FLOW":
                    return Autodesk.Revit.DB.ParameterType.PipingFlow;
                case "PIPING_FRICTION":
                    return Autodesk.Revit.DB.ParameterType.PipingFriction;
                case "PIPING_PRESSURE":
                    return Autodesk.Revit.DB.ParameterType.PipingPressure;
                case "PIPING_TEMPERATURE":
                    return Autodesk.Revit.DB.ParameterType.PipingTemperature;
                case "PIPING_VELOCITY":
                    return Autodesk.Revit.DB.ParameterType.PipingVelocity;
                case "PIPING_VISCOSITY":
                    return Autodesk.Revit.DB.ParameterType.PipingViscosity;
                case "PIPE_SIZE":
                    return Autodesk.Revit.DB.ParameterType.PipeSize;
                case "PIPING_ROUGHNESS":
                    return Autodesk.Revit.DB.ParameterType.PipingRoughness;
                case "STRESS":
                    return Autodesk.Revit.DB.ParameterType.Stress;
                case "UNIT_WEIGHT":
                    return Autodesk.Revit.DB.ParameterType.UnitWeight;
                // The key carries a "_COEFFICIENT" suffix that the returned member name does not.
                case "THERMAL_EXPANSION_COEFFICIENT":
                    return Autodesk.Revit.DB.ParameterType.ThermalExpansion;
                case "LINEAR_MOMENT":
                    return Autodesk.Revit.DB.ParameterType.LinearMoment;
                // Each spring-coefficient key maps to a force-per-length style member whose name
                // differs from the key. That includes the point, rotational point, linear,
                // rotational linear and area variants below.
                case "POINT_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.ParameterType.ForcePerLength;
                case "ROTATIONAL_POINT_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.ParameterType.ForceLengthPerAngle;
                case "LINEAR_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.ParameterType.LinearForcePerLength;
                case "ROTATIONAL_LINEAR_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.ParameterType.LinearForceLengthPerAngle;
                case "AREA_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.ParameterType.AreaForcePerLength;
                case "PIPING_VOLUME":
                    return Autodesk.Revit.DB.ParameterType.PipingVolume;
                case "HVAC_VISCOSITY":
                    return Autodesk.Revit.DB.ParameterType.HVACViscosity;
                case "HVAC_COEFFICIENT_OF_HEAT_TRANSFER":
                    return Autodesk.Revit.DB.ParameterType.HVACCoefficientOfHeatTransfer;
                case "HVAC_AIRFLOW_DENSITY":
                    return Autodesk.Revit.DB.ParameterType.HVACAirflowDensity;
                case "SLOPE":
                    return Autodesk.Revit.DB.ParameterType.Slope;
                case "HVAC_COOLING_LOAD":
                    return Autodesk.Revit.DB.ParameterType.HVACCoolingLoad;
                case "HVAC_COOLING_LOAD_DIVIDED_BY_AREA":
                    return Autodesk.Revit.DB.ParameterType.HVACCoolingLoadDividedByArea;
                case "HVAC_COOLING_LOAD_DIVIDED_BY_VOLUME":
                    return Autodesk.Revit.DB.ParameterType.HVACCoolingLoadDividedByVolume;
                case "HVAC_HEATING_LOAD":
                    return Autodesk.Revit.DB.ParameterType.HVACHeatingLoad;
                case "HVAC_HEATING_LOAD_DIVIDED_BY_AREA":
                    return Autodesk.Revit.DB.ParameterType.HVACHeatingLoadDividedByArea;
                case "HVAC_HEATING_LOAD_DIVIDED_BY_VOLUME":
                    return Autodesk.Revit.DB.ParameterType.HVACHeatingLoadDividedByVolume;
                case "HVAC_AIRFLOW_DIVIDED_BY_VOLUME":
                    return Autodesk.Revit.DB.ParameterType.HVACAirflowDividedByVolume;
                case "HVAC_AIRFLOW_DIVIDED_BY_COOLING_LOAD":
                    return Autodesk.Revit.DB.ParameterType.HVACAirflowDividedByCoolingLoad;
                case "HVAC_AREA_DIVIDED_BY_COOLING_LOAD":
                    return Autodesk.Revit.DB.ParameterType.HVACAreaDividedByCoolingLoad;
                case "WIRE_SIZE":
                    return Autodesk.Revit.DB.ParameterType.WireSize;
                case "HVAC_SLOPE":
                    return Autodesk.Revit.DB.ParameterType.HVACSlope;
                case "PIPING_SLOPE":
                    return Autodesk.Revit.DB.ParameterType.PipingSlope;
                case "CURRENCY":
                    return Autodesk.Revit.DB.ParameterType.Currency;
                case "ELECTRICAL_EFFICACY":
                    return Autodesk.Revit.DB.ParameterType.ElectricalEfficacy;
                case "ELECTRICAL_WATTAGE":
                    return Autodesk.Revit.DB.ParameterType.ElectricalWattage;
                case "COLOR_TEMPERATURE":
                    return Autodesk.Revit.DB.ParameterType.ColorTemperature;
                case "ELECTRICAL_LUMINOUS_INTENSITY":
                    return Autodesk.Revit.DB.ParameterType.ElectricalLuminousIntensity;
                case "ELECTRICAL_LUMINANCE":
                    return Autodesk.Revit.DB.ParameterType.ElectricalLuminance;
                case "HVAC_AREA_DIVIDED_BY_HEATING_LOAD":
                    return Autodesk.Revit.DB.ParameterType.HVACAreaDividedByHeatingLoad;
                case "HVAC_FACTOR":
                    return Autodesk.Revit.DB.ParameterType.HVACFactor;
                case "ELECTRICAL_TEMPERATURE":
                    return Autodesk.Revit.DB.ParameterType.ElectricalTemperature;
                // The size keys here have no "ELECTRICAL_" prefix, though the members they return
                // do.
                case "CABLETRAY_SIZE":
                    return Autodesk.Revit.DB.ParameterType.ElectricalCableTraySize;
                case "CONDUIT_SIZE":
                    return Autodesk.Revit.DB.ParameterType.ElectricalConduitSize;
                case "REINFORCEMENT_VOLUME":
                    return Autodesk.Revit.DB.ParameterType.ReinforcementVolume;
                case "REINFORCEMENT_LENGTH":
                    return Autodesk.Revit.DB.ParameterType.ReinforcementLength;
                case "ELECTRICAL_DEMAND_FACTOR":
                    return Autodesk.Revit.DB.ParameterType.ElectricalDemandFactor;
                // Any key not listed above, including an empty string, ends here as null rather
                // than as an exception. Code that treats null as "unsupported type" relies on this
                // branch staying a plain null return.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the list of unit types offered by this class, in a fixed order that callers see
        /// unchanged. It holds 90 entries. The list is not the counterpart of GetParameterType's
        /// keys: it has entries with no key there, such as sheet-length, site-angle, scale and
        /// insulation or lining thickness types. It also has no entry for the Text, Integer or
        /// YesNo keys.
        /// </summary>
        internal static List<Autodesk.Revit.DB.UnitType> GetUnitTypeList()
        {
            // A new list is created on each call, so a caller can sort, filter or add to its copy
            // without affecting other callers or later calls.
            var unitTypeList = new List<Autodesk.Revit.DB.UnitType>();
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Length);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Area);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Volume);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Angle);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Number);
            // The sheet-length and site-angle entries sit between the basic measures and the HVAC
            // group. Anything that binds to list positions will shift if entries are inserted
            // here.
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_SheetLength);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_SiteAngle);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Density);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Energy);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Friction);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Power);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Power_Density);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Pressure);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Temperature);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Velocity);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_DuctSize);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_CrossSection);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_HeatGain);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Current);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Potential);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Frequency);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Illuminance);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Flux);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Power);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Roughness);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Force);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_LinearForce);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_AreaForce);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Moment);
            // These four scale types follow their base force and moment types directly. They have
            // no matching key in GetParameterType.
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_ForceScale);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_LinearForceScale);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_AreaForceScale);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_MomentScale);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Apparent_Power);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Power_Density);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Density);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Flow);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Friction);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Pressure);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Temperature);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Velocity);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Viscosity);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_PipeSize);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Roughness);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Stress);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_UnitWeight);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_ThermalExpansion);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_LinearMoment);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_LinearMomentScale);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_ForcePerLength);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_ForceLengthPerAngle);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_LinearForcePerLength);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_LinearForceLengthPerAngle);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_AreaForcePerLength);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Volume);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Viscosity);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_CoefficientOfHeatTransfer);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Density);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Slope);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Area);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Area);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Volume);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Volume);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Cooling_Load);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_WireSize);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Slope);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Piping_Slope);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Currency);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Efficacy);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Wattage);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Color_Temperature);
            // The decimal sheet-length entry falls inside the electrical group rather than beside
            // the sheet-length entry near the top. Code that relies on grouping by position should
            // not assume related units are adjacent.
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_DecSheetLength);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Intensity);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Luminance);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Heating_Load);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_Factor);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Temperature);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_CableTraySize);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_ConduitSize);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Reinforcement_Volume);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Reinforcement_Length);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_Electrical_Demand_Factor);
            // The last three entries, for duct insulation, duct lining and pipe insulation
            // thickness, are appended after the demand factor. They too have no key in
            // GetParameterType.
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_DuctInsulationThickness);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_HVAC_DuctLiningThickness);
            unitTypeList.Add(Autodesk.Revit.DB.UnitType.UT_PipeInsulationThickness);

            // The list is returned with no sorting or removal of duplicates, so order and contents
            // are exactly the Add calls above.
            return unitTypeList;
        }
    }

    /// <summary>
    /// Pairs a name with a strongly typed Revit ParameterType. It holds the enum unboxed, unlike
    /// the object returned by GetParameterType, so it cannot represent a failed lookup as null.
    /// Both members are public mutable fields, not properties.
    /// </summary>
    public class NameParameterType
    {
        /// <summary>
        /// The name is free text and is not checked against the keys that GetParameterType accepts.
        /// Callers decide whether it is a lookup key or a display label.
        /// </summary>
        public string Name;
        /// <summary>
        /// Being a value-type enum field, this always holds some ParameterType. Absence of a type
        /// has to be tracked outside this class.
        /// </summary>
        public Autodesk.Revit.DB.ParameterType Type;

        /// <summary>
        /// Leaves Name null and Type at default(ParameterType), so an instance made this way should
        /// have both fields set before use, for example by object-initializer syntax.
        /// </summary>
        public NameParameterType()
        {
        }

        /// <summary>
        /// Stores both values as given, with no validation. A null or empty name is accepted, and
        /// the type is not compared with the name.
        /// </summary>
        public NameParameterType(string name, Autodesk.Revit.DB.ParameterType type)
        {
            Name = name;
            Type = type;
        }
    }
}
