/*
 * Converts a unit name held in a string into the matching Revit DisplayUnitType member. The text
 * is upper-cased and then compared, as a whole, against a fixed set of labels; each label is the
 * member's name with its DUT_ prefix removed. The result is returned as object so that a name with
 * no label can come back as null rather than as an enum value, and callers must test for null
 * before treating it as a DisplayUnitType. The method reads no fields and keeps no state, so it
 * needs no setup and no particular order of calls.
 */
using System;
using System.Xml.Serialization;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public partial class UnitTypeEnumerator
    {
        /// <summary>
        /// Returns a boxed DisplayUnitType for a recognised name and null for any other text. For
        /// example, "millimeters" becomes "MILLIMETERS" and yields DUT_MILLIMETERS. By contrast
        /// "mm", "DUT_MILLIMETERS" and " MILLIMETERS" with a leading space match no label and yield
        /// null, because the text is neither trimmed nor stripped of a prefix. A null argument
        /// throws NullReferenceException at the ToUpper call before any comparison is made.
        /// </summary>
        internal static object GetDisplayUnitType(string unit)
        {
            // Upper-casing makes the match ignore case, so every label below must stay fully
            // upper-case or it can never be reached. ToUpper without arguments follows the current
            // culture's casing rules. Digits and underscores pass through unchanged, which keeps
            // labels such as INCHES_OF_WATER_PER_100FT and RATIO_12 reachable.
            switch (unit.ToUpper())
            {
                // Each case compares the whole string for equality, so a label is never chosen
                // because another label is its prefix, and the order of the cases has no effect on
                // the result. A new unit needs its own distinct upper-case label. The compiler
                // rejects a duplicate label, and it rejects a member that the referenced
                // DisplayUnitType does not define.
                case "METERS":
                    return DisplayUnitType.DUT_METERS;
                case "CENTIMETERS":
                    return DisplayUnitType.DUT_CENTIMETERS;
                case "MILLIMETERS":
                    return DisplayUnitType.DUT_MILLIMETERS;
                // DECIMAL_FEET and FEET_FRACTIONAL_INCHES are separate labels for separate
                // members, so "feet" alone matches neither and returns null; the same holds for
                // "inches" against the two inch forms that follow.
                case "DECIMAL_FEET":
                    return DisplayUnitType.DUT_DECIMAL_FEET;
                case "FEET_FRACTIONAL_INCHES":
                    return DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES;
                case "FRACTIONAL_INCHES":
                    return DisplayUnitType.DUT_FRACTIONAL_INCHES;
                case "DECIMAL_INCHES":
                    return DisplayUnitType.DUT_DECIMAL_INCHES;
                // METERS_CENTIMETERS sits between land-area and volume labels, so the cases are
                // not grouped strictly by quantity. This is harmless because matching is exact,
                // but a new label should be searched for in the whole switch and not only near its
                // neighbours.
                case "ACRES":
                    return DisplayUnitType.DUT_ACRES;
                case "HECTARES":
                    return DisplayUnitType.DUT_HECTARES;
                case "METERS_CENTIMETERS":
                    return DisplayUnitType.DUT_METERS_CENTIMETERS;
                case "CUBIC_YARDS":
                    return DisplayUnitType.DUT_CUBIC_YARDS;
                case "SQUARE_FEET":
                    return DisplayUnitType.DUT_SQUARE_FEET;
                case "SQUARE_METERS":
                    return DisplayUnitType.DUT_SQUARE_METERS;
                case "CUBIC_FEET":
                    return DisplayUnitType.DUT_CUBIC_FEET;
                case "CUBIC_METERS":
                    return DisplayUnitType.DUT_CUBIC_METERS;
                // "degrees" alone returns null; the caller must pass DECIMAL_DEGREES or
                // DEGREES_AND_MINUTES. SLOPE_DEGREES further down is a different member and is
                // reached only by its full label.
                case "DECIMAL_DEGREES":
                    return DisplayUnitType.DUT_DECIMAL_DEGREES;
                case "DEGREES_AND_MINUTES":
                    return DisplayUnitType.DUT_DEGREES_AND_MINUTES;
                // These three labels carry no physical dimension; spellings such as "percent" or
                // "%" have no label and return null.
                case "GENERAL":
                    return DisplayUnitType.DUT_GENERAL;
                case "FIXED":
                    return DisplayUnitType.DUT_FIXED;
                case "PERCENTAGE":
                    return DisplayUnitType.DUT_PERCENTAGE;
                case "SQUARE_INCHES":
                    return DisplayUnitType.DUT_SQUARE_INCHES;
                case "SQUARE_CENTIMETERS":
                    return DisplayUnitType.DUT_SQUARE_CENTIMETERS;
                case "SQUARE_MILLIMETERS":
                    return DisplayUnitType.DUT_SQUARE_MILLIMETERS;
                case "CUBIC_INCHES":
                    return DisplayUnitType.DUT_CUBIC_INCHES;
                case "CUBIC_CENTIMETERS":
                    return DisplayUnitType.DUT_CUBIC_CENTIMETERS;
                case "CUBIC_MILLIMETERS":
                    return DisplayUnitType.DUT_CUBIC_MILLIMETERS;
                // LITERS and GALLONS_US are accepted, but "GALLONS" without the _US suffix has no
                // label and returns null.
                case "LITERS":
                    return DisplayUnitType.DUT_LITERS;
                case "GALLONS_US":
                    return DisplayUnitType.DUT_GALLONS_US;
                case "KILOGRAMS_PER_CUBIC_METER":
                    return DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER;
                case "POUNDS_MASS_PER_CUBIC_FOOT":
                    return DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_FOOT;
                case "POUNDS_MASS_PER_CUBIC_INCH":
                    return DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_INCH;
                // CALORIES and KILOCALORIES are distinct labels, so "kilocalories" maps to
                // DUT_KILOCALORIES while "calories" maps to DUT_CALORIES; neither is taken as a
                // scaled form of the other.
                case "BRITISH_THERMAL_UNITS":
                    return DisplayUnitType.DUT_BRITISH_THERMAL_UNITS;
                case "CALORIES":
                    return DisplayUnitType.DUT_CALORIES;
                case "KILOCALORIES":
                    return DisplayUnitType.DUT_KILOCALORIES;
                case "JOULES":
                    return DisplayUnitType.DUT_JOULES;
                case "KILOWATT_HOURS":
                    return DisplayUnitType.DUT_KILOWATT_HOURS;
                case "THERMS":
                    return DisplayUnitType.DUT_THERMS;
                // INCHES_OF_WATER_PER_100FT and the later INCHES_OF_WATER differ only by their
                // suffix, and whole-string matching keeps them apart, so "inches_of_water" never
                // returns the per-100ft member.
                case "INCHES_OF_WATER_PER_100FT":
                    return DisplayUnitType.DUT_INCHES_OF_WATER_PER_100FT;
                case "PASCALS_PER_METER":
                    return DisplayUnitType.DUT_PASCALS_PER_METER;
                case "WATTS":
                    return DisplayUnitType.DUT_WATTS;
                case "KILOWATTS":
                    return DisplayUnitType.DUT_KILOWATTS;
                case "BRITISH_THERMAL_UNITS_PER_SECOND":
                    return DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_SECOND;
                case "BRITISH_THERMAL_UNITS_PER_HOUR":
                    return DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR;
                case "CALORIES_PER_SECOND":
                    return DisplayUnitType.DUT_CALORIES_PER_SECOND;
                case "KILOCALORIES_PER_SECOND":
                    return DisplayUnitType.DUT_KILOCALORIES_PER_SECOND;
                case "WATTS_PER_SQUARE_FOOT":
                    return DisplayUnitType.DUT_WATTS_PER_SQUARE_FOOT;
                case "WATTS_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_WATTS_PER_SQUARE_METER;
                // These pressure labels run through BARS; "PSI" is not accepted, and callers must
                // write POUNDS_FORCE_PER_SQUARE_INCH in full.
                case "INCHES_OF_WATER":
                    return DisplayUnitType.DUT_INCHES_OF_WATER;
                case "PASCALS":
                    return DisplayUnitType.DUT_PASCALS;
                case "KILOPASCALS":
                    return DisplayUnitType.DUT_KILOPASCALS;
                case "MEGAPASCALS":
                    return DisplayUnitType.DUT_MEGAPASCALS;
                case "POUNDS_FORCE_PER_SQUARE_INCH":
                    return DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_INCH;
                case "INCHES_OF_MERCURY":
                    return DisplayUnitType.DUT_INCHES_OF_MERCURY;
                case "MILLIMETERS_OF_MERCURY":
                    return DisplayUnitType.DUT_MILLIMETERS_OF_MERCURY;
                case "ATMOSPHERES":
                    return DisplayUnitType.DUT_ATMOSPHERES;
                case "BARS":
                    return DisplayUnitType.DUT_BARS;
                // Each temperature scale has its own member here; the INV_FAHRENHEIT and
                // INV_CELSIUS labels further down map to different members and are reached only by
                // their INV_ prefix.
                case "FAHRENHEIT":
                    return DisplayUnitType.DUT_FAHRENHEIT;
                case "CELSIUS":
                    return DisplayUnitType.DUT_CELSIUS;
                case "KELVIN":
                    return DisplayUnitType.DUT_KELVIN;
                case "RANKINE":
                    return DisplayUnitType.DUT_RANKINE;
                // "Per" labels are built as unit, PER, then time unit, so "FEET_PER_MINUTE"
                // matches here while "FEET/MINUTE" or "FPM" return null.
                case "FEET_PER_MINUTE":
                    return DisplayUnitType.DUT_FEET_PER_MINUTE;
                case "METERS_PER_SECOND":
                    return DisplayUnitType.DUT_METERS_PER_SECOND;
                case "CENTIMETERS_PER_MINUTE":
                    return DisplayUnitType.DUT_CENTIMETERS_PER_MINUTE;
                case "CUBIC_FEET_PER_MINUTE":
                    return DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE;
                case "LITERS_PER_SECOND":
                    return DisplayUnitType.DUT_LITERS_PER_SECOND;
                case "CUBIC_METERS_PER_SECOND":
                    return DisplayUnitType.DUT_CUBIC_METERS_PER_SECOND;
                case "CUBIC_METERS_PER_HOUR":
                    return DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR;
                case "GALLONS_US_PER_MINUTE":
                    return DisplayUnitType.DUT_GALLONS_US_PER_MINUTE;
                case "GALLONS_US_PER_HOUR":
                    return DisplayUnitType.DUT_GALLONS_US_PER_HOUR;
                // Current and voltage labels each come in plain, KILO and MILLI forms, and each
                // form maps to its own member, so no scaling is applied to the value itself.
                case "AMPERES":
                    return DisplayUnitType.DUT_AMPERES;
                case "KILOAMPERES":
                    return DisplayUnitType.DUT_KILOAMPERES;
                case "MILLIAMPERES":
                    return DisplayUnitType.DUT_MILLIAMPERES;
                case "VOLTS":
                    return DisplayUnitType.DUT_VOLTS;
                case "KILOVOLTS":
                    return DisplayUnitType.DUT_KILOVOLTS;
                case "MILLIVOLTS":
                    return DisplayUnitType.DUT_MILLIVOLTS;
                // HERTZ and CYCLES_PER_SECOND map to two different members, and each label returns
                // its own value rather than one shared member.
                case "HERTZ":
                    return DisplayUnitType.DUT_HERTZ;
                case "CYCLES_PER_SECOND":
                    return DisplayUnitType.DUT_CYCLES_PER_SECOND;
                // Lighting labels; CANDELAS and CANDELAS_PER_SQUARE_METER are kept apart by
                // whole-string matching, as are LUMENS and the later LUMENS_PER_WATT.
                case "LUX":
                    return DisplayUnitType.DUT_LUX;
                case "FOOTCANDLES":
                    return DisplayUnitType.DUT_FOOTCANDLES;
                case "FOOTLAMBERTS":
                    return DisplayUnitType.DUT_FOOTLAMBERTS;
                case "CANDELAS_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_CANDELAS_PER_SQUARE_METER;
                case "CANDELAS":
                    return DisplayUnitType.DUT_CANDELAS;
                case "CANDLEPOWER":
                    return DisplayUnitType.DUT_CANDLEPOWER;
                case "LUMENS":
                    return DisplayUnitType.DUT_LUMENS;
                // VOLT_AMPERES and KILOVOLT_AMPERES use singular VOLT with plural AMPERES, so
                // "volts_amperes" matches no label and returns null.
                case "VOLT_AMPERES":
                    return DisplayUnitType.DUT_VOLT_AMPERES;
                case "KILOVOLT_AMPERES":
                    return DisplayUnitType.DUT_KILOVOLT_AMPERES;
                case "HORSEPOWER":
                    return DisplayUnitType.DUT_HORSEPOWER;
                // Force labels use plural names such as NEWTONS and KIPS, while the moment labels
                // further down use singular forms such as NEWTON_METERS and KIP_FEET; "KIPS_FEET"
                // therefore returns null.
                case "NEWTONS":
                    return DisplayUnitType.DUT_NEWTONS;
                case "DECANEWTONS":
                    return DisplayUnitType.DUT_DECANEWTONS;
                case "KILONEWTONS":
                    return DisplayUnitType.DUT_KILONEWTONS;
                case "MEGANEWTONS":
                    return DisplayUnitType.DUT_MEGANEWTONS;
                case "KIPS":
                    return DisplayUnitType.DUT_KIPS;
                case "KILOGRAMS_FORCE":
                    return DisplayUnitType.DUT_KILOGRAMS_FORCE;
                case "TONNES_FORCE":
                    return DisplayUnitType.DUT_TONNES_FORCE;
                case "POUNDS_FORCE":
                    return DisplayUnitType.DUT_POUNDS_FORCE;
                // Force-per-length labels repeat the force names above with a PER_METER or
                // PER_FOOT suffix; the suffix must match exactly, so "KIPS_PER_FT" returns null.
                case "NEWTONS_PER_METER":
                    return DisplayUnitType.DUT_NEWTONS_PER_METER;
                case "DECANEWTONS_PER_METER":
                    return DisplayUnitType.DUT_DECANEWTONS_PER_METER;
                case "KILONEWTONS_PER_METER":
                    return DisplayUnitType.DUT_KILONEWTONS_PER_METER;
                case "MEGANEWTONS_PER_METER":
                    return DisplayUnitType.DUT_MEGANEWTONS_PER_METER;
                case "KIPS_PER_FOOT":
                    return DisplayUnitType.DUT_KIPS_PER_FOOT;
                case "KILOGRAMS_FORCE_PER_METER":
                    return DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_METER;
                case "TONNES_FORCE_PER_METER":
                    return DisplayUnitType.DUT_TONNES_FORCE_PER_METER;
                case "POUNDS_FORCE_PER_FOOT":
                    return DisplayUnitType.DUT_POUNDS_FORCE_PER_FOOT;
                // Force-per-area labels; KIPS_PER_SQUARE_INCH and the small-area forms such as
                // NEWTONS_PER_SQUARE_MILLIMETER appear much further down, not in this group.
                case "NEWTONS_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_NEWTONS_PER_SQUARE_METER;
                case "DECANEWTONS_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_DECANEWTONS_PER_SQUARE_METER;
                case "KILONEWTONS_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_METER;
                case "MEGANEWTONS_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_MEGANEWTONS_PER_SQUARE_METER;
                case "KIPS_PER_SQUARE_FOOT":
                    return DisplayUnitType.DUT_KIPS_PER_SQUARE_FOOT;
                case "KILOGRAMS_FORCE_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_SQUARE_METER;
                case "TONNES_FORCE_PER_SQUARE_METER":
                    return DisplayUnitType.DUT_TONNES_FORCE_PER_SQUARE_METER;
                case "POUNDS_FORCE_PER_SQUARE_FOOT":
                    return DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_FOOT;
                // Moment labels name force and length in the singular, as in KILOGRAM_FORCE_METERS
                // against the plural KILOGRAMS_FORCE used for force above.
                case "NEWTON_METERS":
                    return DisplayUnitType.DUT_NEWTON_METERS;
                case "DECANEWTON_METERS":
                    return DisplayUnitType.DUT_DECANEWTON_METERS;
                case "KILONEWTON_METERS":
                    return DisplayUnitType.DUT_KILONEWTON_METERS;
                case "MEGANEWTON_METERS":
                    return DisplayUnitType.DUT_MEGANEWTON_METERS;
                case "KIP_FEET":
                    return DisplayUnitType.DUT_KIP_FEET;
                case "KILOGRAM_FORCE_METERS":
                    return DisplayUnitType.DUT_KILOGRAM_FORCE_METERS;
                case "TONNE_FORCE_METERS":
                    return DisplayUnitType.DUT_TONNE_FORCE_METERS;
                case "POUND_FORCE_FEET":
                    return DisplayUnitType.DUT_POUND_FORCE_FEET;
                // These labels are inverse forms of the force units above; each maps to its own
                // member, and the INV_ labels that follow cover the plain inverse of a force.
                case "METERS_PER_KILONEWTON":
                    return DisplayUnitType.DUT_METERS_PER_KILONEWTON;
                case "FEET_PER_KIP":
                    return DisplayUnitType.DUT_FEET_PER_KIP;
                case "SQUARE_METERS_PER_KILONEWTON":
                    return DisplayUnitType.DUT_SQUARE_METERS_PER_KILONEWTON;
                case "SQUARE_FEET_PER_KIP":
                    return DisplayUnitType.DUT_SQUARE_FEET_PER_KIP;
                case "CUBIC_METERS_PER_KILONEWTON":
                    return DisplayUnitType.DUT_CUBIC_METERS_PER_KILONEWTON;
                case "CUBIC_FEET_PER_KIP":
                    return DisplayUnitType.DUT_CUBIC_FEET_PER_KIP;
                case "INV_KILONEWTONS":
                    return DisplayUnitType.DUT_INV_KILONEWTONS;
                case "INV_KIPS":
                    return DisplayUnitType.DUT_INV_KIPS;
                // FEET_OF_WATER_PER_100FT appears before FEET_OF_WATER, the reverse of the inch
                // pair above. Because matching is exact, either order gives the same results.
                case "FEET_OF_WATER_PER_100FT":
                    return DisplayUnitType.DUT_FEET_OF_WATER_PER_100FT;
                case "FEET_OF_WATER":
                    return DisplayUnitType.DUT_FEET_OF_WATER;
                // POUNDS_MASS_PER_FOOT_SECOND here and POUNDS_MASS_PER_FOOT_HOUR further down
                // differ only in the time unit, so each must be spelled in full.
                case "PASCAL_SECONDS":
                    return DisplayUnitType.DUT_PASCAL_SECONDS;
                case "POUNDS_MASS_PER_FOOT_SECOND":
                    return DisplayUnitType.DUT_POUNDS_MASS_PER_FOOT_SECOND;
                case "CENTIPOISES":
                    return DisplayUnitType.DUT_CENTIPOISES;
                case "FEET_PER_SECOND":
                    return DisplayUnitType.DUT_FEET_PER_SECOND;
                case "KIPS_PER_SQUARE_INCH":
                    return DisplayUnitType.DUT_KIPS_PER_SQUARE_INCH;
                case "KILONEWTONS_PER_CUBIC_METER":
                    return DisplayUnitType.DUT_KILONEWTONS_PER_CUBIC_METER;
                case "POUNDS_FORCE_PER_CUBIC_FOOT":
                    return DisplayUnitType.DUT_POUNDS_FORCE_PER_CUBIC_FOOT;
                case "KIPS_PER_CUBIC_INCH":
                    return DisplayUnitType.DUT_KIPS_PER_CUBIC_INCH;
                case "INV_FAHRENHEIT":
                    return DisplayUnitType.DUT_INV_FAHRENHEIT;
                case "INV_CELSIUS":
                    return DisplayUnitType.DUT_INV_CELSIUS;
                // Moment-per-length labels add PER_METER or PER_FOOT to the moment names, keeping
                // the singular force spelling, as in KIP_FEET_PER_FOOT.
                case "NEWTON_METERS_PER_METER":
                    return DisplayUnitType.DUT_NEWTON_METERS_PER_METER;
                case "DECANEWTON_METERS_PER_METER":
                    return DisplayUnitType.DUT_DECANEWTON_METERS_PER_METER;
                case "KILONEWTON_METERS_PER_METER":
                    return DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER;
                case "MEGANEWTON_METERS_PER_METER":
                    return DisplayUnitType.DUT_MEGANEWTON_METERS_PER_METER;
                case "KIP_FEET_PER_FOOT":
                    return DisplayUnitType.DUT_KIP_FEET_PER_FOOT;
                case "KILOGRAM_FORCE_METERS_PER_METER":
                    return DisplayUnitType.DUT_KILOGRAM_FORCE_METERS_PER_METER;
                case "TONNE_FORCE_METERS_PER_METER":
                    return DisplayUnitType.DUT_TONNE_FORCE_METERS_PER_METER;
                case "POUND_FORCE_FEET_PER_FOOT":
                    return DisplayUnitType.DUT_POUND_FORCE_FEET_PER_FOOT;
                case "POUNDS_MASS_PER_FOOT_HOUR":
                    return DisplayUnitType.DUT_POUNDS_MASS_PER_FOOT_HOUR;
                case "KIPS_PER_INCH":
                    return DisplayUnitType.DUT_KIPS_PER_INCH;
                case "KIPS_PER_CUBIC_FOOT":
                    return DisplayUnitType.DUT_KIPS_PER_CUBIC_FOOT;
                // Rotational stiffness labels nest two PER parts, as in
                // KIP_FEET_PER_DEGREE_PER_FOOT; "kip_feet_per_degree" alone maps to the shorter
                // member instead.
                case "KIP_FEET_PER_DEGREE":
                    return DisplayUnitType.DUT_KIP_FEET_PER_DEGREE;
                case "KILONEWTON_METERS_PER_DEGREE":
                    return DisplayUnitType.DUT_KILONEWTON_METERS_PER_DEGREE;
                case "KIP_FEET_PER_DEGREE_PER_FOOT":
                    return DisplayUnitType.DUT_KIP_FEET_PER_DEGREE_PER_FOOT;
                case "KILONEWTON_METERS_PER_DEGREE_PER_METER":
                    return DisplayUnitType.DUT_KILONEWTON_METERS_PER_DEGREE_PER_METER;
                // Compound labels such as BRITISH_THERMAL_UNITS_PER_HOUR_SQUARE_FOOT_FAHRENHEIT
                // are matched as one string, so no part of them is parsed or checked on its own.
                case "WATTS_PER_SQUARE_METER_KELVIN":
                    return DisplayUnitType.DUT_WATTS_PER_SQUARE_METER_KELVIN;
                case "BRITISH_THERMAL_UNITS_PER_HOUR_SQUARE_FOOT_FAHRENHEIT":
                    return DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR_SQUARE_FOOT_FAHRENHEIT;
                case "CUBIC_FEET_PER_MINUTE_SQUARE_FOOT":
                    return DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE_SQUARE_FOOT;
                case "LITERS_PER_SECOND_SQUARE_METER":
                    return DisplayUnitType.DUT_LITERS_PER_SECOND_SQUARE_METER;
                // RATIO_10 and RATIO_12 contain digits that ToUpper leaves as they are, so
                // "ratio_12" still maps to DUT_RATIO_12; RISE_OVER_MMS keeps its trailing S.
                case "RATIO_10":
                    return DisplayUnitType.DUT_RATIO_10;
                case "RATIO_12":
                    return DisplayUnitType.DUT_RATIO_12;
                case "SLOPE_DEGREES":
                    return DisplayUnitType.DUT_SLOPE_DEGREES;
                case "RISE_OVER_INCHES":
                    return DisplayUnitType.DUT_RISE_OVER_INCHES;
                case "RISE_OVER_FOOT":
                    return DisplayUnitType.DUT_RISE_OVER_FOOT;
                case "RISE_OVER_MMS":
                    return DisplayUnitType.DUT_RISE_OVER_MMS;
                case "WATTS_PER_CUBIC_FOOT":
                    return DisplayUnitType.DUT_WATTS_PER_CUBIC_FOOT;
                case "WATTS_PER_CUBIC_METER":
                    return DisplayUnitType.DUT_WATTS_PER_CUBIC_METER;
                case "BRITISH_THERMAL_UNITS_PER_HOUR_SQUARE_FOOT":
                    return DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR_SQUARE_FOOT;
                case "BRITISH_THERMAL_UNITS_PER_HOUR_CUBIC_FOOT":
                    return DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR_CUBIC_FOOT;
                // TON_OF_REFRIGERATION uses the singular TON, which is also the spelling in the
                // two compound labels below that contain it.
                case "TON_OF_REFRIGERATION":
                    return DisplayUnitType.DUT_TON_OF_REFRIGERATION;
                case "CUBIC_FEET_PER_MINUTE_CUBIC_FOOT":
                    return DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE_CUBIC_FOOT;
                case "LITERS_PER_SECOND_CUBIC_METER":
                    return DisplayUnitType.DUT_LITERS_PER_SECOND_CUBIC_METER;
                case "CUBIC_FEET_PER_MINUTE_TON_OF_REFRIGERATION":
                    return DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE_TON_OF_REFRIGERATION;
                case "LITERS_PER_SECOND_KILOWATTS":
                    return DisplayUnitType.DUT_LITERS_PER_SECOND_KILOWATTS;
                case "SQUARE_FEET_PER_TON_OF_REFRIGERATION":
                    return DisplayUnitType.DUT_SQUARE_FEET_PER_TON_OF_REFRIGERATION;
                case "SQUARE_METERS_PER_KILOWATTS":
                    return DisplayUnitType.DUT_SQUARE_METERS_PER_KILOWATTS;
                // CURRENCY has no physical dimension, like GENERAL and FIXED above, and maps
                // directly to DUT_CURRENCY.
                case "CURRENCY":
                    return DisplayUnitType.DUT_CURRENCY;
                case "LUMENS_PER_WATT":
                    return DisplayUnitType.DUT_LUMENS_PER_WATT;
                case "SQUARE_FEET_PER_THOUSAND_BRITISH_THERMAL_UNITS_PER_HOUR":
                    return DisplayUnitType.DUT_SQUARE_FEET_PER_THOUSAND_BRITISH_THERMAL_UNITS_PER_HOUR;
                // Small-area stress labels kept apart from the force-per-area group above;
                // "newtons_per_square_millimeter" maps here to DUT_NEWTONS_PER_SQUARE_MILLIMETER.
                case "KILONEWTONS_PER_SQUARE_CENTIMETER":
                    return DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_CENTIMETER;
                case "NEWTONS_PER_SQUARE_MILLIMETER":
                    return DisplayUnitType.DUT_NEWTONS_PER_SQUARE_MILLIMETER;
                case "KILONEWTONS_PER_SQUARE_MILLIMETER":
                    return DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_MILLIMETER;
                // RISE_OVER_120_INCHES and RISE_OVER_10_FEET are separate from RISE_OVER_INCHES
                // and RISE_OVER_FOOT above, and exact matching keeps each pair apart.
                case "RISE_OVER_120_INCHES":
                    return DisplayUnitType.DUT_RISE_OVER_120_INCHES;
                // The label begins with a digit, which a string allows. The member still carries
                // the DUT_ prefix, so "1_ratio" maps to DUT_1_RATIO like every other entry.
                case "1_RATIO":
                    return DisplayUnitType.DUT_1_RATIO;
                case "RISE_OVER_10_FEET":
                    return DisplayUnitType.DUT_RISE_OVER_10_FEET;
                // Any text without a label falls through to here, including the empty string and
                // names given with their DUT_ prefix. Returning null instead of throwing leaves
                // unknown units to the caller. A direct cast of that null to DisplayUnitType
                // throws, so the caller must check for null first or use an "as DisplayUnitType?"
                // conversion.
                default: return null;
            }
        }
    }
}
