/*
 * Converts a unit-category string into a Revit UnitType through two independent switch tables, one
 * for each naming convention. Both methods are stateless statics. Each normalizes the case of its
 * argument, compares it against literal labels and returns at the first match, so they share no
 * state and can be called in any order. Neither method calls the other, and nothing ties the two
 * tables together. A UnitType added to one stays unreachable through the other until a case is
 * written there too, in that table's own spelling.
 */
namespace FenveRex.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// Maps unit-category names to Revit UnitType values. Two separate vocabularies are supported:
    /// upper-case, underscore-separated format-option names, and the lower-case names accepted by
    /// GetUnitType. They overlap only partly, so a name valid for one method may be unknown to the
    /// other.
    /// </summary>
    public partial class UnitTypeEnumerator
    {
        /// <summary>
        /// Returns a boxed UnitType, or null when the name is not listed. Callers must test for
        /// null before casting. A null argument throws a NullReferenceException at ToUpper rather
        /// than returning null.
        /// </summary>
        internal static object GetUnitTypeFromFormatOptionsName(string parameterType)
        {
            // Upper-casing makes the match case-insensitive, so "hvac_power" and "Hvac_Power" both
            // hit "HVAC_POWER". Surrounding whitespace is not trimmed, so " LENGTH" falls through
            // to null.
            switch (parameterType.ToUpper())
            {
                // Each case returns at once, so nothing falls through, and the final return null
                // is reached only on a miss. For example, "Length" becomes "LENGTH" and matches
                // here. The caller gets UT_Length boxed as object and unboxes it with a cast to
                // UnitType.
                case "LENGTH":
                    return Autodesk.Revit.DB.UnitType.UT_Length;

                case "AREA":
                    return Autodesk.Revit.DB.UnitType.UT_Area;

                case "VOLUME":
                    return Autodesk.Revit.DB.UnitType.UT_Volume;

                case "ANGLE":
                    return Autodesk.Revit.DB.UnitType.UT_Angle;

                // For simple members the name is the enum member without its "UT_" prefix,
                // upper-cased, so UT_HVAC_Density gives HVAC_DENSITY. Where the member is
                // camel-cased, as in UT_HVAC_DuctSize or UT_LinearForce, each word boundary
                // becomes an underscore instead.
                case "HVAC_DENSITY":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Density;

                case "HVAC_ENERGY":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Energy;

                case "HVAC_FRICTION":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Friction;

                case "HVAC_POWER":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Power;

                // Lower-casing this name gives "hvac_power_density", which GetUnitType also
                // accepts, so this entry converts directly between the two vocabularies. That does
                // not hold for names built from camel-cased members, as LINEAR_FORCE below shows.
                case "HVAC_POWER_DENSITY":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Power_Density;

                case "HVAC_PRESSURE":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Pressure;

                case "HVAC_TEMPERATURE":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Temperature;

                case "HVAC_VELOCITY":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Velocity;

                // In this vocabulary "air flow" is two words. GetUnitType expects "hvac_airflow"
                // for the same UnitType, so copying names between the two tables needs care.
                case "HVAC_AIR_FLOW":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow;

                // Compound words are split by underscores here, as in "HVAC_DUCT_SIZE".
                // GetUnitType uses "hvac_ductsize" for the same value.
                case "HVAC_DUCT_SIZE":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_DuctSize;

                // GetUnitType spells this "hvac_crosssection" with no underscore. Passing it the
                // lower-cased "hvac_cross_section" therefore yields UT_Undefined instead of
                // UT_HVAC_CrossSection.
                case "HVAC_CROSS_SECTION":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_CrossSection;

                case "HVAC_HEAT_GAIN":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_HeatGain;

                // Every ELECTRICAL_-prefixed name in this table, from ELECTRICAL_CURRENT through
                // ELECTRICAL_DEMAND_FACTOR, lower-cases to a key that GetUnitType also accepts.
                // The electrical sizes that break the pattern are the two names without the
                // prefix, CABLETRAY_SIZE and CONDUIT_SIZE.
                case "ELECTRICAL_CURRENT":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Current;

                case "ELECTRICAL_POTENTIAL":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Potential;

                case "ELECTRICAL_FREQUENCY":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Frequency;

                case "ELECTRICAL_ILLUMINANCE":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Illuminance;

                case "ELECTRICAL_LUMINOUS_FLUX":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Flux;

                case "ELECTRICAL_POWER":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Power;

                // The order of cases carries no meaning. C# rejects duplicate string labels at
                // compile time, so each name maps to exactly one value wherever it sits, and
                // HVAC_ROUGHNESS can stay here among electrical and structural entries.
                case "HVAC_ROUGHNESS":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Roughness;

                case "FORCE":
                    return Autodesk.Revit.DB.UnitType.UT_Force;

                // "LINEAR_FORCE" returns UT_LinearForce here, but its lower-cased form
                // "linear_force" is not a GetUnitType key. That key is "linearforce", so
                // GetUnitType returns UT_Undefined for "linear_force". AREA_FORCE and "areaforce"
                // differ in the same way.
                case "LINEAR_FORCE":
                    return Autodesk.Revit.DB.UnitType.UT_LinearForce;

                case "AREA_FORCE":
                    return Autodesk.Revit.DB.UnitType.UT_AreaForce;

                case "MOMENT":
                    return Autodesk.Revit.DB.UnitType.UT_Moment;

                case "ELECTRICAL_APPARENT_POWER":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Apparent_Power;

                case "ELECTRICAL_POWER_DENSITY":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Power_Density;

                // Every PIPING_-prefixed name in this table, including PIPING_ROUGHNESS,
                // PIPING_VOLUME and PIPING_SLOPE further down, lower-cases directly to a
                // GetUnitType key such as "piping_density". Names with the shorter PIPE_ prefix do
                // not.
                case "PIPING_DENSITY":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Density;

                case "PIPING_FLOW":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Flow;

                case "PIPING_FRICTION":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Friction;

                case "PIPING_PRESSURE":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Pressure;

                case "PIPING_TEMPERATURE":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Temperature;

                case "PIPING_VELOCITY":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Velocity;

                case "PIPING_VISCOSITY":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Viscosity;

                // This name uses PIPE_ rather than PIPING_, and GetUnitType expects "pipesize"
                // with no separator. Passing "pipe_size" there therefore gives UT_Undefined.
                case "PIPE_SIZE":
                    return Autodesk.Revit.DB.UnitType.UT_PipeSize;

                case "PIPING_ROUGHNESS":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Roughness;

                case "STRESS":
                    return Autodesk.Revit.DB.UnitType.UT_Stress;

                // GetUnitType expects "unitweight", and the underscore form "unit_weight" is
                // unknown there. STRESS, by contrast, is a single word and matches "stress" in
                // both tables once case is ignored.
                case "UNIT_WEIGHT":
                    return Autodesk.Revit.DB.UnitType.UT_UnitWeight;

                // The format-option name differs entirely from the GetUnitType key "temperalexp",
                // although both map to UT_ThermalExpansion.
                case "THERMAL_EXPANSION_COEFFICIENT":
                    return Autodesk.Revit.DB.UnitType.UT_ThermalExpansion;

                // UT_LinearMoment has a name in this table, but UT_LinearMomentScale has none, so
                // no format-option string yields the scale variant. GetUnitType accepts
                // "linearmomentscale" for it.
                case "LINEAR_MOMENT":
                    return Autodesk.Revit.DB.UnitType.UT_LinearMoment;

                // Spring-coefficient names map onto the force-per-length family of UnitType
                // values. The next four cases follow the same pattern, and their GetUnitType keys
                // are the unit-type names themselves, such as "forceperlength".
                case "POINT_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.UnitType.UT_ForcePerLength;

                // Rotational spring names map to the PerAngle members and translational ones to
                // the PerLength members. POINT gives UT_ForcePerLength, ROTATIONAL_POINT gives
                // UT_ForceLengthPerAngle, and the LINEAR pair follows the same split.
                // AREA_SPRING_COEFFICIENT has no rotational partner in this table.
                case "ROTATIONAL_POINT_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.UnitType.UT_ForceLengthPerAngle;

                case "LINEAR_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.UnitType.UT_LinearForcePerLength;

                case "ROTATIONAL_LINEAR_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.UnitType.UT_LinearForceLengthPerAngle;

                case "AREA_SPRING_COEFFICIENT":
                    return Autodesk.Revit.DB.UnitType.UT_AreaForcePerLength;

                case "PIPING_VOLUME":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Volume;

                case "HVAC_VISCOSITY":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Viscosity;

                // Lower-casing this name gives "hvac_coefficient_of_heat_transfer". GetUnitType's
                // key is "hvac_coefficientofheattransfer" with the words run together, so the two
                // strings do not match.
                case "HVAC_COEFFICIENT_OF_HEAT_TRANSFER":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_CoefficientOfHeatTransfer;

                // Here "AIRFLOW" is one word, unlike HVAC_AIR_FLOW above, so this table does not
                // follow one rule for the same word. "HVAC_AIR_FLOW_DENSITY" returns null, and
                // only the spelling on this line yields UT_HVAC_Airflow_Density. The two
                // HVAC_AIRFLOW_DIVIDED_BY names below also use the one-word form.
                case "HVAC_AIRFLOW_DENSITY":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Density;

                case "SLOPE":
                    return Autodesk.Revit.DB.UnitType.UT_Slope;

                // The cooling-load and heating-load names, and the divided-by names around them,
                // keep underscores between all words. Each lower-cases to an identical GetUnitType
                // key, such as "hvac_cooling_load_divided_by_area".
                case "HVAC_COOLING_LOAD":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load;

                case "HVAC_COOLING_LOAD_DIVIDED_BY_AREA":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Area;

                case "HVAC_COOLING_LOAD_DIVIDED_BY_VOLUME":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume;

                case "HVAC_HEATING_LOAD":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load;

                case "HVAC_HEATING_LOAD_DIVIDED_BY_AREA":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Area;

                case "HVAC_HEATING_LOAD_DIVIDED_BY_VOLUME":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Volume;

                case "HVAC_AIRFLOW_DIVIDED_BY_VOLUME":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Volume;

                case "HVAC_AIRFLOW_DIVIDED_BY_COOLING_LOAD":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load;

                case "HVAC_AREA_DIVIDED_BY_COOLING_LOAD":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Cooling_Load;

                // GetUnitType spells this "wiresize", so the lower-cased "wire_size" is unknown
                // there and falls back to UT_Undefined.
                case "WIRE_SIZE":
                    return Autodesk.Revit.DB.UnitType.UT_WireSize;

                case "HVAC_SLOPE":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Slope;

                case "PIPING_SLOPE":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Slope;

                // Single-word names such as CURRENCY, SLOPE, FORCE, MOMENT and LENGTH match in
                // both tables by a change of case alone, since there is no separator to disagree
                // about.
                case "CURRENCY":
                    return Autodesk.Revit.DB.UnitType.UT_Currency;

                case "ELECTRICAL_EFFICACY":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Efficacy;

                case "ELECTRICAL_WATTAGE":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Wattage;

                // COLOR_TEMPERATURE has no discipline prefix, unlike HVAC_TEMPERATURE,
                // PIPING_TEMPERATURE and ELECTRICAL_TEMPERATURE. Each of the four returns a
                // different UnitType, so the prefix is part of the key and cannot be dropped.
                case "COLOR_TEMPERATURE":
                    return Autodesk.Revit.DB.UnitType.UT_Color_Temperature;

                case "ELECTRICAL_LUMINOUS_INTENSITY":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Intensity;

                case "ELECTRICAL_LUMINANCE":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminance;

                case "HVAC_AREA_DIVIDED_BY_HEATING_LOAD":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Heating_Load;

                case "HVAC_FACTOR":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Factor;

                case "ELECTRICAL_TEMPERATURE":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Temperature;

                // This name has no "ELECTRICAL_" prefix, yet the result is the electrical
                // cable-tray type. GetUnitType expects "electrical_cabletraysize".
                case "CABLETRAY_SIZE":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_CableTraySize;

                // GetUnitType expects "electrical_conduitsize" for this value.
                case "CONDUIT_SIZE":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_ConduitSize;

                // Both REINFORCEMENT_ names lower-case to the matching GetUnitType keys
                // "reinforcement_volume" and "reinforcement_length".
                case "REINFORCEMENT_VOLUME":
                    return Autodesk.Revit.DB.UnitType.UT_Reinforcement_Volume;

                case "REINFORCEMENT_LENGTH":
                    return Autodesk.Revit.DB.UnitType.UT_Reinforcement_Length;

                case "ELECTRICAL_DEMAND_FACTOR":
                  return Autodesk.Revit.DB.UnitType.UT_Electrical_Demand_Factor;
                  
                // The three thickness names here split every word, while GetUnitType runs them
                // together as "hvac_ductinsulationthickness", "hvac_ductliningthickness" and
                // "pipeinsulationthickness". A name copied across with only its case changed
                // therefore misses.
                case "HVAC_DUCT_INSULATION_THICKNESS":
                  return Autodesk.Revit.DB.UnitType.UT_HVAC_DuctInsulationThickness;
                  
                case "HVAC_DUCT_LINING_THICKNESS":
                  return Autodesk.Revit.DB.UnitType.UT_HVAC_DuctLiningThickness;

                // A case for a new UnitType must go inside this switch. Whatever follows the
                // switch runs only when no label matched.
                case "PIPE_INSULATION_THICKNESS":
                  return Autodesk.Revit.DB.UnitType.UT_PipeInsulationThickness;

            }
            // Undefined, custom, number, sheet-length, site-angle, decimal sheet-length and all
            // the "scale" types have no case above. Those names, like any unknown or empty string,
            // end here as null rather than UT_Undefined.
            return null;
        }

        /// <summary>
        /// Returns a UnitType that is never null. Unknown, empty or whitespace-padded names give
        /// UT_Undefined, so a miss cannot be told apart from an explicit "undefined". A null
        /// argument throws at ToLower.
        /// </summary>
        public static Autodesk.Revit.DB.UnitType GetUnitType(string parameterType)
        {
            // Lower-casing makes the match case-insensitive. Every case label below must therefore
            // be written in lower case, or it can never match.
            parameterType = parameterType.ToLower();
            // The argument was overwritten just above, so its original casing is gone from here
            // on. String switches compare by exact ordinal equality: "HVAC_Air_Flow" becomes
            // "hvac_air_flow", matches nothing and returns UT_Undefined.
            switch (parameterType)
            {
                // An explicit "undefined" yields the same value as the fallback at the end.
                // Callers that need to detect a miss must look at the input string instead of the
                // result.
                case "undefined":
                    return Autodesk.Revit.DB.UnitType.UT_Undefined;

                // UT_Custom, like UT_Undefined, has no name in the format-option table, so only
                // this method can produce it.
                case "custom":
                    return Autodesk.Revit.DB.UnitType.UT_Custom;

                case "length":
                    return Autodesk.Revit.DB.UnitType.UT_Length;

                case "area":
                    return Autodesk.Revit.DB.UnitType.UT_Area;

                case "volume":
                    return Autodesk.Revit.DB.UnitType.UT_Volume;

                case "angle":
                    return Autodesk.Revit.DB.UnitType.UT_Angle;

                // Number, sheet length and site angle are accepted only by this method.
                // GetUnitTypeFromFormatOptionsName returns null for them.
                case "number":
                    return Autodesk.Revit.DB.UnitType.UT_Number;

                // The key has no separator, so "sheet_length" misses and returns UT_Undefined
                // rather than UT_SheetLength.
                case "sheetlength":
                    return Autodesk.Revit.DB.UnitType.UT_SheetLength;

                case "siteangle":
                    return Autodesk.Revit.DB.UnitType.UT_SiteAngle;

                case "hvac_density":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Density;

                case "hvac_energy":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Energy;

                case "hvac_friction":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Friction;

                case "hvac_power":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Power;

                case "hvac_power_density":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Power_Density;

                case "hvac_pressure":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Pressure;

                case "hvac_temperature":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Temperature;

                case "hvac_velocity":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Velocity;

                // Here "airflow" is one word. The format-option table uses "HVAC_AIR_FLOW" for the
                // same UnitType.
                case "hvac_airflow":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow;

                // Here "ductsize" is run together, so "hvac_duct_size", the lower-cased
                // format-option name, falls through to UT_Undefined.
                case "hvac_ductsize":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_DuctSize;

                case "hvac_crosssection":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_CrossSection;

                case "hvac_heatgain":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_HeatGain;

                case "electrical_current":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Current;

                case "electrical_potential":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Potential;

                case "electrical_frequency":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Frequency;

                case "electrical_illuminance":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Illuminance;

                case "electrical_luminous_flux":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Flux;

                case "electrical_power":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Power;

                case "hvac_roughness":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Roughness;

                case "force":
                    return Autodesk.Revit.DB.UnitType.UT_Force;

                // Structural keys such as "linearforce" and "areaforce" run their words together,
                // while "hvac_power_density" above keeps its underscores. No single rule turns one
                // vocabulary into the other, so each pair has to be checked by hand.
                case "linearforce":
                    return Autodesk.Revit.DB.UnitType.UT_LinearForce;

                case "areaforce":
                    return Autodesk.Revit.DB.UnitType.UT_AreaForce;

                case "moment":
                    return Autodesk.Revit.DB.UnitType.UT_Moment;

                // The four "scale" types, "linearmomentscale" and "decsheetlength" exist only in
                // this table.
                case "forcescale":
                    return Autodesk.Revit.DB.UnitType.UT_ForceScale;

                case "linearforcescale":
                    return Autodesk.Revit.DB.UnitType.UT_LinearForceScale;

                case "areaforcescale":
                    return Autodesk.Revit.DB.UnitType.UT_AreaForceScale;

                case "momentscale":
                    return Autodesk.Revit.DB.UnitType.UT_MomentScale;

                case "electrical_apparent_power":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Apparent_Power;

                case "electrical_power_density":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Power_Density;

                case "piping_density":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Density;

                case "piping_flow":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Flow;

                case "piping_friction":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Friction;

                case "piping_pressure":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Pressure;

                case "piping_temperature":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Temperature;

                case "piping_velocity":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Velocity;

                case "piping_viscosity":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Viscosity;

                // "pipesize" has neither the "piping_" prefix nor a separator, unlike the piping_
                // keys around it.
                case "pipesize":
                    return Autodesk.Revit.DB.UnitType.UT_PipeSize;

                case "piping_roughness":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Roughness;

                case "stress":
                    return Autodesk.Revit.DB.UnitType.UT_Stress;

                case "unitweight":
                    return Autodesk.Revit.DB.UnitType.UT_UnitWeight;

                // This key is spelled "temperalexp". It corresponds to
                // "THERMAL_EXPANSION_COEFFICIENT" in the format-option table, and both give
                // UT_ThermalExpansion.
                case "temperalexp":
                    return Autodesk.Revit.DB.UnitType.UT_ThermalExpansion;

                case "linearmoment":
                    return Autodesk.Revit.DB.UnitType.UT_LinearMoment;

                case "linearmomentscale":
                    return Autodesk.Revit.DB.UnitType.UT_LinearMomentScale;

                // These keys use the unit-type names, such as "forceperlength". The format-option
                // table instead uses spring-coefficient names like "POINT_SPRING_COEFFICIENT" for
                // the same values.
                case "forceperlength":
                    return Autodesk.Revit.DB.UnitType.UT_ForcePerLength;

                case "forcelengthperangle":
                    return Autodesk.Revit.DB.UnitType.UT_ForceLengthPerAngle;

                case "linearforceperlength":
                    return Autodesk.Revit.DB.UnitType.UT_LinearForcePerLength;

                case "linearforcelengthperangle":
                    return Autodesk.Revit.DB.UnitType.UT_LinearForceLengthPerAngle;

                case "areaforceperlength":
                    return Autodesk.Revit.DB.UnitType.UT_AreaForcePerLength;

                case "piping_volume":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Volume;

                case "hvac_viscosity":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Viscosity;

                // The run-together spelling here matches neither the underscore form of the
                // format-option table nor the underscore style of nearby HVAC keys such as
                // "hvac_airflow_density".
                case "hvac_coefficientofheattransfer":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_CoefficientOfHeatTransfer;

                // "airflow" is run together here, but the word "density" is still set apart by an
                // underscore. Both "hvac_air_flow_density" and "hvac_airflowdensity" therefore
                // return UT_Undefined.
                case "hvac_airflow_density":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Density;

                case "slope":
                    return Autodesk.Revit.DB.UnitType.UT_Slope;

                case "hvac_cooling_load":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load;

                case "hvac_cooling_load_divided_by_area":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Area;

                case "hvac_cooling_load_divided_by_volume":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume;

                case "hvac_heating_load":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load;

                case "hvac_heating_load_divided_by_area":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Area;

                case "hvac_heating_load_divided_by_volume":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Volume;

                case "hvac_airflow_divided_by_volume":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Volume;

                case "hvac_airflow_divided_by_cooling_load":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load;

                case "hvac_area_divided_by_cooling_load":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Cooling_Load;

                case "wiresize":
                    return Autodesk.Revit.DB.UnitType.UT_WireSize;

                case "hvac_slope":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Slope;

                case "piping_slope":
                    return Autodesk.Revit.DB.UnitType.UT_Piping_Slope;

                case "currency":
                    return Autodesk.Revit.DB.UnitType.UT_Currency;

                case "electrical_efficacy":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Efficacy;

                case "electrical_wattage":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Wattage;

                case "color_temperature":
                    return Autodesk.Revit.DB.UnitType.UT_Color_Temperature;

                // No format-option name maps to UT_DecSheetLength, so only this key produces it.
                case "decsheetlength":
                    return Autodesk.Revit.DB.UnitType.UT_DecSheetLength;

                case "electrical_luminous_intensity":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Intensity;

                case "electrical_luminance":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminance;

                case "hvac_area_divided_by_heating_load":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Heating_Load;

                case "hvac_factor":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_Factor;

                case "electrical_temperature":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Temperature;

                // This key carries the "electrical_" prefix, unlike "CABLETRAY_SIZE" in the
                // format-option table. The same applies to "electrical_conduitsize" below.
                case "electrical_cabletraysize":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_CableTraySize;

                case "electrical_conduitsize":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_ConduitSize;

                case "reinforcement_volume":
                    return Autodesk.Revit.DB.UnitType.UT_Reinforcement_Volume;

                case "reinforcement_length":
                    return Autodesk.Revit.DB.UnitType.UT_Reinforcement_Length;

                case "electrical_demand_factor":
                    return Autodesk.Revit.DB.UnitType.UT_Electrical_Demand_Factor;
                
                case "hvac_ductinsulationthickness":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_DuctInsulationThickness;
                
                case "hvac_ductliningthickness":
                    return Autodesk.Revit.DB.UnitType.UT_HVAC_DuctLiningThickness;

                // This is the final case. A miss, including an empty string, continues to the
                // UT_Undefined return after the switch.
                case "pipeinsulationthickness":
                    return Autodesk.Revit.DB.UnitType.UT_PipeInsulationThickness;

            }

            // This is the fallback for any string that matched no case. It makes the method total
            // over non-null input, which differs from the null result of
            // GetUnitTypeFromFormatOptionsName.
            return Autodesk.Revit.DB.UnitType.UT_Undefined;
        }
    }
}
