namespace FenveRex.UnitUtilities
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Autodesk.Revit.DB;

    public class MyUnit
    {
        /// <summary>
        /// Возможен ли перевод в дробное значение
        /// </summary>
        /// <param name="fractionalString">Ввод строки в формате 20'-15 3/16'', 16'', 5'-13'' , 2'-0'' , 1'', 3/16''</param>
        public static bool IsFractionalValue(string fractionalString)
        {
            // PrepareStringForConversion calls Trim on its argument, so a null string throws
            // there; the empty catch turns that into false, which lets callers pass null or any
            // user text without a guard of their own.
            try
            {
                string val = fractionalString;
                // The text is normalized here and again inside CheckStringForFractions; the second
                // pass finds nothing left to change, so the double call only costs time.
                val = PrepareStringForConversion(val);
                if (CheckStringForFractions(val))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Converts an internal value and rounds it as the project would show it. When
        /// useDisplayUnitsForConversion is false the number goes through the project's display unit
        /// for ut, and displayUnitType only decides whether format-option rounding applies; when it
        /// is true, displayUnitType itself does the conversion.
        /// </summary>
        public static double ConvertFromApiWithRounding(
            double number,
            DisplayUnitType displayUnitType,
            UnitType ut,
            Document document,
            bool useDisplayUnitsForConversion = false,
            bool ok = false)
        {
            // Two decimals is the fallback kept when displayUnitType is fractional or a rise type,
            // when ut is UT_Undefined, when the format options cannot be read, or when the
            // rounding text holds a zero or positive exponent.
            int decimalsToRound = 2;
            double value = 0;

            try
            {
                // Without a document nothing is converted: control drops to the final return,
                // which rounds the raw internal number to two decimals.
                if (document != null)
                {
                    // The first branch asks the project which display unit it uses for ut; the
                    // second trusts the caller's displayUnitType, which need not match what the
                    // project shows.
                    if (!useDisplayUnitsForConversion)
                        value = CovertFromAPI(document, ut, number);
                    else
                        value = CovertFromAPI(displayUnitType, number);

                    try
                    {
                       
                        // Fractional-inch and rise display units skip the format-option lookup and
                        // keep two decimals, however the project rounds them.
                        if (displayUnitType != DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES && displayUnitType != DisplayUnitType.DUT_FRACTIONAL_INCHES && displayUnitType != DisplayUnitType.DUT_RISE_OVER_INCHES && displayUnitType != DisplayUnitType.DUT_RISE_OVER_FOOT)
                        {
                            Units units = document.GetUnits();
                            FormatOptions fo = null;
                            
                            try
                            {
                                // UT_Undefined is never passed to GetFormatOptions; a throw from
                                // that call is swallowed and leaves fo null, which again keeps two
                                // decimals.
                                if (ut != UnitType.UT_Undefined)
                                    fo = units.GetFormatOptions(ut);
                            }
                            catch { }
                            
                            if (fo != null)
                            {
                                
                                double formatOptionsAccuracy = fo.GetRounding();
                                // The rounding value is read as text to count its decimals.
                                // ToString follows the current culture, so both '.' and ',' are
                                // taken as the separator. Example: a rounding of 0.001 prints as
                                // 0.001, splits into 0 and 001, and the three characters after the
                                // separator give three decimals.
                                string[] stringlen = formatOptionsAccuracy.ToString().Split(new char[] { '.', ',' });
                                if (stringlen.Length == 2)
                                    decimalsToRound = stringlen[1].Length;
                                else if (stringlen.Length == 1)
                                {
                                    
                                    // A single piece means no decimal separator, so the rounding
                                    // is written either in scientific notation or as a whole
                                    // number. Example: 1E-05 splits on E into 1 and -05; int.Parse
                                    // gives -5, and its negation gives five decimals.
                                    string[] exp = stringlen[0].Split(new char[] { 'E', 'e' });
                                    if (exp.Length == 2)
                                    {
                                        try
                                        {
                                            int zeros = int.Parse(exp[1]);
                                            if (zeros < 0)
                                                decimalsToRound = zeros * -1;
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        
                                        try
                                        {
                                            // A whole-number rounding becomes a step for RoundOff,
                                            // and Math.Round then keeps no decimals. Example: with
                                            // a rounding of 5, a value of 23 becomes
                                            // round(23.000001 / 5) × 5 = 25. If int.Parse fails,
                                            // the value is left unrounded but the decimal count
                                            // still drops to 0.
                                            value = RoundOff(value, int.Parse(exp[0]));
                                        }
                                        catch { }

                                        decimalsToRound = 0;
                                    }
                                }
                            }
                        }
                    }
                    catch { }

                    // Adding 1E-15 pushes an exact midpoint upward before Math.Round, whose
                    // default sends halves to the even digit: 0.125 to two decimals gives 0.12,
                    // while 0.125 + 1E-15 gives 0.13. From a magnitude of 16 upward the addition
                    // is smaller than half the spacing between doubles and is lost.
                    return Math.Round(value + 1E-15, decimalsToRound);
                }
            }
            catch { }
            // Reached when document is null or when the conversion itself throws; the result is
            // then still in internal units, only rounded.
            return Math.Round(number, 2);
        }

        /// <summary>
        /// Turns an internal length into the feet-and-inch text the project would show. For decimal
        /// display units it returns a rounded number string only when forceConvert is set, and an
        /// empty string otherwise. Nothing here catches exceptions, so a failure in the unit lookup
        /// reaches the caller.
        /// </summary>
        public static string CovertFromAPI_Fractional(Document oDocument, UnitType ut, double value, bool forceConvert = false, int roundDecimals = 3)
        {
            FormatOptions fo = oDocument.GetUnits().GetFormatOptions(ut);

            DisplayUnitType usingDUT = fo.DisplayUnits;

            if (!(usingDUT == DisplayUnitType.DUT_FRACTIONAL_INCHES || usingDUT == DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES))
            {
                if (forceConvert)
                {
                    double convertedValue = CovertFromAPI(oDocument, ut, value);
                    // ToString uses the current culture, so the decimal separator in the returned
                    // text may be a comma.
                    return Math.Round(convertedValue, roundDecimals).ToString();
                }
                else
                {
                    return "";
                }
            }

            // accuracy ends up as the largest denominator handed to MakeFraction; its starting
            // value of 1 is overwritten in both fractional cases.
            double accuracy = 1.0;

            switch (usingDUT)
            {
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:

                    // Negative lengths are split on their size and the sign is put in front. So
                    // -0.5 ft becomes -0' plus 6".
                    string sign = value < 0 ? "-" : "";
                    // Whole feet are taken from the magnitude and the remainder becomes inches.
                    // Example: 5.5 ft gives feet 5 and 0.5 ft left over.
                    double feet = Math.Floor(Math.Abs(value));
                    string sfeet_ = sign + (Convert.ToInt64(feet)).ToString() + "' - ";
                    // Fractional support cuts down to 1/64 only, so we utilize the accuracy setting in transform to get 3/32, 1/16 etc.
                    accuracy = 1.0 / CovertFromAPI(DisplayUnitType.DUT_FRACTIONAL_INCHES, fo.GetRounding());
                    // The accuracy above treats the fractional rounding as feet and converts it to
                    // inches before inverting: a rounding of 0.0052083 ft becomes 0.0625 inch and
                    // a denominator of 16. Here the leftover 0.5 ft becomes 6 inches.
                    double inchVal = CovertFromAPI(DisplayUnitType.DUT_FRACTIONAL_INCHES, Math.Abs(value) - feet);

                    // MakeFraction rounds the inches to the nearest 1/accuracy. Example: 6.0625
                    // inches with 16 gives 6 and one sixteenth, printed as 6 1/16.
                    string inchVal_s = MakeFraction(inchVal, accuracy, false);
                    // Inches that round up to a full 12 carry into the feet. Example: 5.9999 ft
                    // leaves 11.9988 inches; with denominator 16 the fraction rounds to 16/16,
                    // MakeFraction returns "12", and the result becomes 6' - 0".
                    if (inchVal_s == "12")
                    {
                        feet += 1;
                        sfeet_ = sign + Convert.ToInt64(feet).ToString() + "' - ";
                        inchVal_s = "0";
                    }
                    // A negative value that rounds to zero keeps no sign.
                    if (feet == 0 && inchVal_s == "0")
                        sfeet_ = "0' - ";
                    string sinches_ = inchVal_s + "\"";
                    // The result reads like 5' - 6"; PrepareStringForConversion strips the spaces
                    // around the dash, so ConvertFractionalStringToApi reads it back as 5'-6",
                    // which is 5.5 ft.
                    return (sfeet_ + sinches_);

                case DisplayUnitType.DUT_FRACTIONAL_INCHES:

                    // Fractional inches have no feet part: the whole length is shown in inches,
                    // and the rounding is inverted as it is, without the ×12 conversion done in
                    // the feet branch.
                    double inches = CovertFromAPI(usingDUT, value);
                    accuracy = 1.0 / fo.GetRounding();
                    return MakeFraction(inches, accuracy, false) + "\"";
                default:
                    // Unreachable after the check at the top, which lets only the two fractional
                    // types into the switch.
                    return "";
            }
        }

        /// <summary>
        /// Like the overload above, but the caller supplies the format options, the denominator
        /// comes from fo.Accuracy, and decimal display units always produce a rounded number
        /// string. The number is still converted with the project's own display unit for ut; fo
        /// only picks the branch and the rounding.
        /// </summary>
        public static string CovertFromAPI_Fractional(Document oDocument, UnitType ut, double value, FormatOptions fo)
        {
  
            DisplayUnitType usingDUT = fo.DisplayUnits;

            if (!(usingDUT == DisplayUnitType.DUT_FRACTIONAL_INCHES || usingDUT == DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES))
            {
                double convertedValue = CovertFromAPI(oDocument, ut, value);

                int decimalsToRound = 2;
                // Same decimal-count reading as in ConvertFromApiWithRounding, here taken from
                // Accuracy: 0.01 gives two decimals, 1E-05 gives five, and a whole number such as
                // 5 becomes a RoundOff step with no decimals.
                double formatOptionsAccuracy = fo.Accuracy;
                string[] exp = formatOptionsAccuracy.ToString().Split(new char[] { '.', ',' });
                if (exp.Length == 2)
                    decimalsToRound = exp[1].Length;
                else if (exp.Length == 1)
                {
                    // Search for Scientific Notation.
                    string[] _exp = exp[0].Split(new char[] { 'E', 'e' });
                    if (_exp.Length == 2)
                    {
                        try
                        {
                            int zeros = int.Parse(_exp[1]);
                            if (zeros < 0)
                                decimalsToRound = zeros * -1;
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            convertedValue = RoundOff(convertedValue, int.Parse(_exp[0]));
                        }
                        catch { }

                        decimalsToRound = 0;
                    }
                }

                // The number string follows the current culture's decimal separator.
                return Math.Round(convertedValue, decimalsToRound).ToString();
            }

            double accuracy = 1.0;

            switch (usingDUT)
            {
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:

                    // The feet-and-inch steps match the overload above, including the carry when
                    // inches round up to 12 and the unsigned 0' - 0" for values that round to
                    // zero.
                    string sign = value < 0 ? "-" : "";
                    double feet = Math.Floor(Math.Abs(value));
                    string sfeet_ = sign + (Convert.ToInt64(feet)).ToString() + "' - ";
                    // Fractional support cuts down to 1/64 only, so we utilize the accuracy setting in transform to get 3/32, 1/16 etc.
                    accuracy = 1.0 / CovertFromAPI(DisplayUnitType.DUT_FRACTIONAL_INCHES, fo.Accuracy);
                    double inchVal = CovertFromAPI(DisplayUnitType.DUT_FRACTIONAL_INCHES, Math.Abs(value) - feet);

                    string inchVal_s = MakeFraction(inchVal, accuracy, false);
                    if (inchVal_s == "12")
                    {
                        feet += 1;
                        sfeet_ = sign + Convert.ToInt64(feet).ToString() + "' - ";
                        inchVal_s = "0";
                    }
                    // A negative value that rounds to zero keeps no sign.
                    if (feet == 0 && inchVal_s == "0")
                        sfeet_ = "0' - ";
                    string sinches_ = inchVal_s + "\"";
                    return (sfeet_ + sinches_);

                case DisplayUnitType.DUT_FRACTIONAL_INCHES:

                    // As in the overload above, the whole length goes to inches and 1 /
                    // fo.Accuracy is used as the denominator without unit conversion.
                    double inches = CovertFromAPI(usingDUT, value);
                    accuracy = 1.0 / fo.Accuracy;
                    return MakeFraction(inches, accuracy, false) + "\"";
                default:
                    return "";
            }
        }



        /// <summary>
        /// Formats a value as its whole part plus a reduced fraction over LargestDenominator. For
        /// example 5.1875 with 16 gives "5 3/16". Negative values are formatted by size with the
        /// sign in front, so -0.25 gives "-0 1/4". Any exception returns "".
        /// </summary>
        public static string MakeFraction(double DecimalNumber, double LargestDenominator = 64, bool bShowDash = false)
        {
            string sRes = "";
            double intV = 0;
            double numInt, denInt;
            try
            {
                //Round decimal to largest fraction
                string sign = DecimalNumber < 0 && Math.Round(Math.Abs(DecimalNumber) * LargestDenominator) > 0 ? "-" : "";
                // The sign is set only when the magnitude rounds to at least one
                // 1/LargestDenominator step, so -0.001 with 64 gives round(0.064) = 0 and prints
                // "0" with no sign.
                intV = Math.Floor(Math.Abs(DecimalNumber));
                denInt = LargestDenominator;
                // numInt counts LargestDenominator-ths in the part after the whole number.
                // Example: 5.1875 with 16 gives intV 5 and numInt round(16 × 0.1875) = 3.
                numInt = Math.Round(denInt * (Math.Abs(DecimalNumber) - intV), 0);
                // A part that rounds to zero steps prints only the whole number. Example: 5.01
                // with 16 gives round(0.16) = 0 and "5".
                if (Math.Abs(numInt) > 0.001)
                {
                    FenveRex.UnitUtilities.Fraction f = new Fraction(Convert.ToInt64(numInt), Convert.ToInt64(LargestDenominator));
                    double d1 = Convert.ToDouble(f.Numerator);
                    double d2 = Convert.ToDouble(f.Denominator);
                    double dRes = d1 / d2;
                    // dRes is 1 only when numInt reached the full denominator, as 5.999 with 64
                    // gives round(63.94) = 64; that case is folded into the whole part below
                    // instead of being printed as a fraction.
                    if (Math.Abs(1 - dRes) < 0.001)
                    {
                        // Bumping intV turns the rounded-up fraction into the next whole number,
                        // so 5.999 with 64 gives "6".
                        intV++;
                        numInt = 0;
                        sRes = sign + intV.ToString();
                    }
                    else
                        sRes = sign + (Convert.ToInt64(intV)).ToString() + (bShowDash ? "-" : " ") + new Fraction(Convert.ToInt64(numInt), Convert.ToInt64(LargestDenominator)).ToString();
                }
                else
                {
                    // No fraction left: only the whole part is printed, with the sign when the
                    // value rounded to a nonzero step count.
                    sRes = sign + Convert.ToInt64(intV).ToString();
                }

                return sRes;
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Rounds the project-unit conversion to a count of decimals chosen by the caller, ignoring
        /// the project's own rounding; Math.Round sends exact halves to the even digit.
        /// </summary>
        public static double CovertFromAPI(Document oDocument, UnitType ut, double value, int decimals)
        {
            double res = CovertFromAPI(oDocument, ut, value);

            return Math.Round(res, decimals);
        }

        public static double CovertToAPI(double value, Autodesk.Revit.DB.Document oDocument, UnitType ut)
        {
            // Reverses CovertFromAPI(Document, ...): value is taken to be in the display unit the
            // project uses for ut. Example: with millimeters for length, 1000 becomes 1000 / 304.8
            // = 3.2808 ft.
            DisplayUnitType usingDUT = oDocument.GetUnits().GetFormatOptions(ut).DisplayUnits;
            return CovertToAPI(value, usingDUT);
        }

        public static double CovertFromAPI(Document oDocument, UnitType ut, double value)
        {
            // Only the display unit comes from the project; the factor comes from
            // ImperialDutRatio, so a display unit missing from that table passes the value through
            // unchanged. Exceptions from the unit lookup are not caught.
            DisplayUnitType usingDUT = oDocument.GetUnits().GetFormatOptions(ut).DisplayUnits;

            return CovertFromAPI(usingDUT, value);
        }

        /// <summary>
        /// метрическая – “metric”; 
        /// имперская – “imperial”.
        /// </summary>
        public static string GetUnitSystem(Document oDocument)
        {
            // Gives the keys that FeetToUserUnits and UserUnitsToFeet switch on; any other display
            // unit system yields an empty string, which those methods treat as plain feet.
            switch (oDocument.DisplayUnitSystem)
            {
                case DisplayUnit.IMPERIAL:
                    return "imperial";
                case DisplayUnit.METRIC:
                    return "metric";
                default:
                    return "";
            }
        }

        public static double FeetToUserUnits(double feet, string unitSystem)
        {
            // Example: 2 ft gives 609.6 for "metric" and 24 for "imperial"; any other key returns
            // 2 unchanged. The keys are compared case-sensitively.
            switch (unitSystem)
            {
                case "metric":
                    return MyUnit.FeetToMeters(feet);
                case "imperial":
                    return MyUnit.FeetToInches(feet);
                default:
                    return feet;
            }
        }

        public static double FeetToInches(double feet)
        {
            return feet * 12;
        }

        public static double FeetToMeters(double feet)
        {
            // The factor is 304.8, the same as the DUT_MILLIMETERS entry in ImperialDutRatio, so 1
            // ft gives 304.8.
            return feet * 304.8;
        }

        public static double MetersToFeet(double meters)
        {
            // Divides by the same 304.8 that FeetToMeters multiplies by, so the two undo each
            // other up to floating-point error.
            return meters / 304.8;
        }

        public static double InchesToFeet(double inches)
        {
            return inches / 12;
        }

        public static double UserUnitsToFeet(double units, string unitSystem)
        {
            // Inverse of FeetToUserUnits for the same key: 609.6 with "metric" and 24 with
            // "imperial" both give 2 ft; other keys return the input.
            switch (unitSystem)
            {
                case "metric":
                    return MetersToFeet(units);
                case "imperial":
                    return InchesToFeet(units);
                default:
                    return units;
            }
        }

        public static double MetersToUserUnits(double meters, string unitSystem)
        {
            // Runs MetersToFeet first, then the user-unit factor: 609.6 becomes 2 ft, then 609.6
            // again for "metric" and 24 for "imperial".
            return FeetToUserUnits(MetersToFeet(meters), unitSystem);
        }

        /// <summary>
        /// перевод значения из одной единицы отображения в другую через внутренние единицы
        /// </summary>
        public static double CovertBetweenValues(double value, DisplayUnitType from, DisplayUnitType to)
        {
            // Example: 1000 from DUT_MILLIMETERS is 1000 / 304.8 = 3.2808 internal feet, and to
            // DUT_METERS 3.2808 × 0.3048 = 1. Temperatures and slope degrees go through their own
            // branches on both sides, so offsets are removed and added back correctly.
            double inFeet = CovertToAPI(value, from);

            return CovertFromAPI(to, inFeet);
        }

        public static double CovertFromAPI(DisplayUnitType to, double value)
        {
            // Most units only scale, so the default multiplies by the table factor. Temperatures
            // also need an offset: the internal value is treated as kelvin, so 273.15 gives 0 in
            // Celsius and 273.15 × 1.8 − 459.67 = 32 in Fahrenheit.
            switch (to)
            {
                case DisplayUnitType.DUT_FAHRENHEIT:
                    return value * ImperialDutRatio(to) - 459.67;
                case DisplayUnitType.DUT_CELSIUS:
                    return value - 273.15;
                case DisplayUnitType.DUT_SLOPE_DEGREES:
                    // The internal slope is treated as a tangent: atan gives radians, and the
                    // DUT_DECIMAL_DEGREES factor turns them into degrees, so 1.0 gives 45.
                    double radians = Math.Atan(value);
                    return CovertFromAPI(DisplayUnitType.DUT_DECIMAL_DEGREES, radians);
                default:
                    // Display units that ImperialDutRatio does not list get a factor of 1 and come
                    // back unchanged.
                    return value * ImperialDutRatio(to);
            }
        }

        public static double CovertToAPI(double value, DisplayUnitType from)
        {
            // Each branch undoes the matching one in CovertFromAPI(DisplayUnitType, double): 32 in
            // Fahrenheit gives (32 + 459.67) / 1.8 = 273.15, and 45 slope degrees gives 0.7854
            // radians, whose tangent is 1. Units with no table entry divide by 1.
            switch (from)
            {
                case DisplayUnitType.DUT_FAHRENHEIT:
                    return (value + 459.67) / ImperialDutRatio(from);
                case DisplayUnitType.DUT_CELSIUS:
                    return value + 273.15;
                case DisplayUnitType.DUT_SLOPE_DEGREES:
                    double radians = CovertToAPI(value, DisplayUnitType.DUT_DECIMAL_DEGREES);
                    return Math.Tan(radians);
                default:
                    return value / ImperialDutRatio(from);
            }
        }

        /// <summary>
        /// коэффициенты перевода из внутренних единиц в единицы отображения
        /// </summary>
        private static double ImperialDutRatio(DisplayUnitType dut)
        {
            // Each factor is how many display units make one internal unit, so CovertFromAPI
            // multiplies by it and CovertToAPI divides by it. Example: DUT_MILLIMETERS gives
            // 304.8, so 2 internal feet show as 609.6. Fractional and decimal forms of the same
            // unit share a factor, 1 for feet and 12 for inches, which lets
            // GetDisplayUnitTypeWithoutFractions swap them without changing any value.
            switch (dut)
            {
                case DisplayUnitType.DUT_ACRES:
                    return 2.29568411386593e-05;
                case DisplayUnitType.DUT_AMPERES:
                    return 1.0;
                case DisplayUnitType.DUT_ATMOSPHERES:
                    return 3.23793722675857e-05;
                case DisplayUnitType.DUT_BARS:
                    return 3.28083989501312e-05;
                case DisplayUnitType.DUT_BRITISH_THERMAL_UNITS:
                    return 8.80550918411529e-05;
                case DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_HOUR:
                    return 0.316998330628151;
                case DisplayUnitType.DUT_BRITISH_THERMAL_UNITS_PER_SECOND:
                    return 8.80550918411529e-05;
                case DisplayUnitType.DUT_CALORIES:
                    return 0.0221895098882201;
                case DisplayUnitType.DUT_CALORIES_PER_SECOND:
                    return 0.0221895098882201;
                case DisplayUnitType.DUT_CANDELAS:
                    return 1.0;
                case DisplayUnitType.DUT_CANDELAS_PER_SQUARE_METER:
                    return 10.7639104167097;
                case DisplayUnitType.DUT_CANDLEPOWER:
                    return 1.0;
                case DisplayUnitType.DUT_CELSIUS:
                    return 1.0;
                case DisplayUnitType.DUT_CENTIMETERS:
                    return 30.48;
                case DisplayUnitType.DUT_CENTIMETERS_PER_MINUTE:
                    return 1828.8;
                case DisplayUnitType.DUT_CENTIPOISES:
                    return 3280.83989501312;
                case DisplayUnitType.DUT_CUBIC_CENTIMETERS:
                    return 28316.846592;
                case DisplayUnitType.DUT_CUBIC_FEET:
                    return 1.0;
                case DisplayUnitType.DUT_CUBIC_FEET_PER_KIP:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE:
                    return 60.0;
                case DisplayUnitType.DUT_CUBIC_INCHES:
                    return 1728.0;
                case DisplayUnitType.DUT_CUBIC_METERS:
                    return 0.028316846592;
                case DisplayUnitType.DUT_CUBIC_METERS_PER_HOUR:
                    return 101.9406477312;
                case DisplayUnitType.DUT_CUBIC_METERS_PER_KILONEWTON:
                    return 92.90304;
                case DisplayUnitType.DUT_CUBIC_METERS_PER_SECOND:
                    return 0.028316846592;
                case DisplayUnitType.DUT_CUBIC_MILLIMETERS:
                    return 2.8316846592e+07;
                case DisplayUnitType.DUT_CUBIC_YARDS:
                    return 0.037037037037037;
                case DisplayUnitType.DUT_CYCLES_PER_SECOND:
                    return 1.0;
                case DisplayUnitType.DUT_DECANEWTONS:
                    return 0.03048;
                case DisplayUnitType.DUT_DECANEWTONS_PER_METER:
                    return 0.1;
                case DisplayUnitType.DUT_DECANEWTONS_PER_SQUARE_METER:
                    return 0.328083989501312;
                case DisplayUnitType.DUT_DECANEWTON_METERS:
                    return 0.009290304;
                case DisplayUnitType.DUT_DECANEWTON_METERS_PER_METER:
                    return 0.03048;
                case DisplayUnitType.DUT_DECIMAL_DEGREES:
                    return 57.2957795130823;
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    return 1.0;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    return 12.0;
                case DisplayUnitType.DUT_DEGREES_AND_MINUTES:
                    return 57.2957795130823;
                case DisplayUnitType.DUT_FAHRENHEIT:
                    return 1.8;
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    return 1.0;
                case DisplayUnitType.DUT_FEET_OF_WATER:
                    return 0.00109764531546318;
                case DisplayUnitType.DUT_FEET_OF_WATER_PER_100FT:
                    return 0.109761336731934;
                case DisplayUnitType.DUT_FEET_PER_KIP:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_FEET_PER_MINUTE:
                    return 60.0;
                case DisplayUnitType.DUT_FEET_PER_SECOND:
                    return 1.0;
                case DisplayUnitType.DUT_FIXED:
                    return 1.0;
                case DisplayUnitType.DUT_FOOTCANDLES:
                    return 1.0000000387136;
                case DisplayUnitType.DUT_FOOTLAMBERTS:
                    return 3.1415927449471;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                    return 12.0;
                case DisplayUnitType.DUT_GALLONS_US:
                    return 7.48051905367236;
                case DisplayUnitType.DUT_GALLONS_US_PER_HOUR:
                    return 26929.8685932205;
                case DisplayUnitType.DUT_GALLONS_US_PER_MINUTE:
                    return 448.831143220342;
                case DisplayUnitType.DUT_GENERAL:
                    return 1.0;
                case DisplayUnitType.DUT_HECTARES:
                    return 9.290304e-06;
                case DisplayUnitType.DUT_HERTZ:
                    return 1.0;
                case DisplayUnitType.DUT_HORSEPOWER:
                    return 0.00012458502883053;
                case DisplayUnitType.DUT_INCHES_OF_MERCURY:
                    return 0.000968831370233344;
                case DisplayUnitType.DUT_INCHES_OF_WATER:
                    return 0.0131845358262865;
                case DisplayUnitType.DUT_INCHES_OF_WATER_PER_100FT:
                    return 1.31845358262865;
                case DisplayUnitType.DUT_INV_CELSIUS:
                    return 1.0;
                case DisplayUnitType.DUT_INV_FAHRENHEIT:
                    return 0.555555555555556;
                case DisplayUnitType.DUT_INV_KILONEWTONS:
                    return 3280.83989501312;
                case DisplayUnitType.DUT_INV_KIPS:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_JOULES:
                    return 0.09290304;
                case DisplayUnitType.DUT_KELVIN:
                    return 1.0;
                case DisplayUnitType.DUT_KILOAMPERES:
                    return 0.001;
                case DisplayUnitType.DUT_KILOCALORIES:
                    return 2.21895098882201e-05;
                case DisplayUnitType.DUT_KILOCALORIES_PER_SECOND:
                    return 2.21895098882201e-05;
                case DisplayUnitType.DUT_KILOGRAMS_FORCE:
                    return 0.0310810655372411;
                case DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_METER:
                    return 0.101971999794098;
                case DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_SQUARE_METER:
                    return 0.334553805098747;
                case DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER:
                    return 35.3146667214886;
                case DisplayUnitType.DUT_KILOGRAM_FORCE_METERS:
                    return 0.00947350877575109;
                case DisplayUnitType.DUT_KILOGRAM_FORCE_METERS_PER_METER:
                    return 0.0310810655372411;
                case DisplayUnitType.DUT_KILONEWTONS:
                    return 0.0003048;
                case DisplayUnitType.DUT_KILONEWTONS_PER_CUBIC_METER:
                    return 0.0107639104167097;
                case DisplayUnitType.DUT_KILONEWTONS_PER_METER:
                    return 0.001;
                case DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_METER:
                    return 0.00328083989501312;
                case DisplayUnitType.DUT_KILONEWTON_METERS:
                    return 9.290304e-05;
                case DisplayUnitType.DUT_KILONEWTON_METERS_PER_DEGREE:
                    return 9.290304e-05;
                case DisplayUnitType.DUT_KILONEWTON_METERS_PER_DEGREE_PER_METER:
                    return 0.0003048;
                case DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER:
                    return 0.0003048;
                case DisplayUnitType.DUT_KILOPASCALS:
                    return 0.00328083989501312;
                case DisplayUnitType.DUT_KILOVOLTS:
                    return 9.290304e-05;
                case DisplayUnitType.DUT_KILOVOLT_AMPERES:
                    return 9.290304e-05;
                case DisplayUnitType.DUT_KILOWATTS:
                    return 9.290304e-05;
                case DisplayUnitType.DUT_KILOWATT_HOURS:
                    return 2.58064e-08;
                case DisplayUnitType.DUT_KIPS:
                    return 0.224808943099711;
                case DisplayUnitType.DUT_KIPS_PER_CUBIC_FOOT:
                    return 6.85217658567918e-05;
                case DisplayUnitType.DUT_KIPS_PER_CUBIC_INCH:
                    return 3.96537996856434e-08;
                case DisplayUnitType.DUT_KIPS_PER_FOOT:
                    return 6.85217658567918e-05;
                case DisplayUnitType.DUT_KIPS_PER_INCH:
                    return 5.71014715473265e-06;
                case DisplayUnitType.DUT_KIPS_PER_SQUARE_FOOT:
                    return 6.85217658567918e-05;
                case DisplayUnitType.DUT_KIPS_PER_SQUARE_INCH:
                    return 4.75845596227721e-07;
                case DisplayUnitType.DUT_KIP_FEET:
                    return 6.85217658567918e-05;
                case DisplayUnitType.DUT_KIP_FEET_PER_DEGREE:
                    return 2.08854342331501e-05;
                case DisplayUnitType.DUT_KIP_FEET_PER_DEGREE_PER_FOOT:
                    return 2.08854342331501e-05;
                case DisplayUnitType.DUT_KIP_FEET_PER_FOOT:
                    return 6.85217658567918e-05;
                case DisplayUnitType.DUT_LITERS:
                    return 28.316846592;
                case DisplayUnitType.DUT_LITERS_PER_SECOND:
                    return 28.316846592;
                case DisplayUnitType.DUT_LUMENS:
                    return 1.0;
                case DisplayUnitType.DUT_LUX:
                    return 10.7639104167097;
                case DisplayUnitType.DUT_MEGANEWTONS:
                    return 3.048e-07;
                case DisplayUnitType.DUT_MEGANEWTONS_PER_METER:
                    return 1e-06;
                case DisplayUnitType.DUT_MEGANEWTONS_PER_SQUARE_METER:
                    return 3.28083989501312e-06;
                case DisplayUnitType.DUT_MEGANEWTON_METERS:
                    return 9.290304e-08;
                case DisplayUnitType.DUT_MEGANEWTON_METERS_PER_METER:
                    return 3.048e-07;
                case DisplayUnitType.DUT_MEGAPASCALS:
                    return 3.28083989501312e-06;
                case DisplayUnitType.DUT_METERS:
                    return 0.3048;
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    return 0.3048;
                case DisplayUnitType.DUT_METERS_PER_KILONEWTON:
                    return 1000.0;
                case DisplayUnitType.DUT_METERS_PER_SECOND:
                    return 0.3048;
                case DisplayUnitType.DUT_MILLIAMPERES:
                    return 1000.0;
                case DisplayUnitType.DUT_MILLIMETERS:
                    return 304.8;
                case DisplayUnitType.DUT_MILLIMETERS_OF_MERCURY:
                    return 0.0246083170946002;
                case DisplayUnitType.DUT_MILLIVOLTS:
                    return 92.90304;
                case DisplayUnitType.DUT_NEWTONS:
                    return 0.3048;
                case DisplayUnitType.DUT_NEWTONS_PER_METER:
                    return 1.0;
                case DisplayUnitType.DUT_NEWTONS_PER_SQUARE_METER:
                    return 3.28083989501312;
                case DisplayUnitType.DUT_NEWTON_METERS:
                    return 0.09290304;
                case DisplayUnitType.DUT_NEWTON_METERS_PER_METER:
                    return 0.3048;
                case DisplayUnitType.DUT_PASCALS:
                    return 3.28083989501312;
                case DisplayUnitType.DUT_PASCALS_PER_METER:
                    return 10.7639104167097;
                case DisplayUnitType.DUT_PASCAL_SECONDS:
                    return 3.28083989501312;
                case DisplayUnitType.DUT_PERCENTAGE:
                    return 100.0;
                case DisplayUnitType.DUT_POUNDS_FORCE:
                    return 224.80894309971;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_CUBIC_FOOT:
                    return 0.0685217658567918;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_FOOT:
                    return 0.0685217658567918;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_FOOT:
                    return 0.0685217658567917;
                case DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_INCH:
                    return 0.000475845616460903;
                case DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_FOOT:
                    return 2.20462262184878;
                case DisplayUnitType.DUT_POUNDS_MASS_PER_CUBIC_INCH:
                    return 0.00127582327653286;
                case DisplayUnitType.DUT_POUNDS_MASS_PER_FOOT_HOUR:
                    return 7936.64143865559;
                case DisplayUnitType.DUT_POUNDS_MASS_PER_FOOT_SECOND:
                    return 2.20462262184878;
                case DisplayUnitType.DUT_POUND_FORCE_FEET:
                    return 0.0685217658567918;
                case DisplayUnitType.DUT_POUND_FORCE_FEET_PER_FOOT:
                    return 0.0685217658567918;
                case DisplayUnitType.DUT_RANKINE:
                    return 1.8;
                case DisplayUnitType.DUT_SQUARE_CENTIMETERS:
                    return 929.0304;
                case DisplayUnitType.DUT_SQUARE_FEET:
                    return 1.0;
                case DisplayUnitType.DUT_SQUARE_FEET_PER_KIP:
                    return 14593.9029372064;
                case DisplayUnitType.DUT_SQUARE_INCHES:
                    return 144.0;
                case DisplayUnitType.DUT_SQUARE_METERS:
                    return 0.09290304;
                case DisplayUnitType.DUT_SQUARE_METERS_PER_KILONEWTON:
                    return 304.8;
                case DisplayUnitType.DUT_SQUARE_MILLIMETERS:
                    return 92903.04;
                case DisplayUnitType.DUT_THERMS:
                    return 8.80547457016663e-10;
                case DisplayUnitType.DUT_TONNES_FORCE:
                    return 3.10810655372411e-05;
                case DisplayUnitType.DUT_TONNES_FORCE_PER_METER:
                    return 0.000101971999794098;
                case DisplayUnitType.DUT_TONNES_FORCE_PER_SQUARE_METER:
                    return 0.000334553805098747;
                case DisplayUnitType.DUT_TONNE_FORCE_METERS:
                    return 9.47350877575109e-06;
                case DisplayUnitType.DUT_TONNE_FORCE_METERS_PER_METER:
                    return 3.10810655372411e-05;
                case DisplayUnitType.DUT_VOLTS:
                    return 0.09290304;
                case DisplayUnitType.DUT_VOLT_AMPERES:
                    return 0.09290304;
                case DisplayUnitType.DUT_WATTS:
                    return 0.09290304;
                case DisplayUnitType.DUT_WATTS_PER_SQUARE_FOOT:
                    return 0.09290304;
                case DisplayUnitType.DUT_WATTS_PER_SQUARE_METER:
                    return 1.0;
                case DisplayUnitType.DUT_LITERS_PER_SECOND_SQUARE_METER:
                    return 304.8;
                case DisplayUnitType.DUT_CUBIC_FEET_PER_MINUTE_SQUARE_FOOT:
                    return 59.9999999999886;

                default:
                    // Unlisted display units, such as DUT_RISE_OVER_INCHES and DUT_RISE_OVER_FOOT,
                    // land here, so conversions leave their values as they are.
                    return 1d;
            }

        }

        // Variation of CovertFromAPI() with rounding.
        public static double CovertFromApiWithRounding(
            Parameter parameter)
        {
            // Passes a null cache, so no decimal counts are stored and the format options are read
            // on every call.
            Dictionary<DisplayUnitType, int> parameterDisplayUnitType = null;
            return CovertFromApiWithRounding(
            parameter, ref parameterDisplayUnitType);
        }

        // Variation of CovertFromAPI() with rounding.
        public static double CovertFromApiWithRounding(
            Parameter parameter, ref Dictionary<DisplayUnitType, int> parameterDisplayUnitType)
        {
            // parameterDisplayUnitType maps a display unit to its decimal count. A caller
            // formatting many parameters can pass one dictionary to every call so the format
            // options are read once per display unit; a null dictionary turns the cache off.
            int decimalsToRound = 2;
            double value = 0;

            try
            {
                // A cache hit converts AsDouble with the parameter's display unit and rounds with
                // the stored count, without the storage-type or UT_Number checks of the miss path.
                if (parameterDisplayUnitType != null && parameterDisplayUnitType.ContainsKey(parameter.DisplayUnitType))
                {
                    decimalsToRound = parameterDisplayUnitType[parameter.DisplayUnitType];
                    value = CovertFromAPI(
                    parameter.DisplayUnitType, parameter.AsDouble());
                }
                else
                {
                    // A null parameter skips all reading: with no cache it falls through to a
                    // result of 0, and with a cache the lookup above has already thrown into the
                    // catch, which also returns 0.
                    if (parameter != null)
                    {
                        if (parameter.StorageType == StorageType.Double)
                        {
                            // Plain numbers are not unit-converted. They are rounded to two
                            // decimals and returned before the cache is written; a parameter with
                            // no value gives 0.
                            if (parameter.Definition.UnitType == UnitType.UT_Number)
                            {
                                if (parameter.HasValue)
                                    value = parameter.AsDouble();
                                return Math.Round(value + 1E-15, decimalsToRound);
                            }
                            else
                            {
                                // Other double parameters are converted with the parameter's own
                                // display unit, then rounded by the same rules as
                                // ConvertFromApiWithRounding.
                                value = CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble());
                                try
                                {
                                    if (parameter.DisplayUnitType != DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES && parameter.DisplayUnitType != DisplayUnitType.DUT_FRACTIONAL_INCHES && parameter.DisplayUnitType != DisplayUnitType.DUT_RISE_OVER_INCHES && parameter.DisplayUnitType != DisplayUnitType.DUT_RISE_OVER_FOOT)
                                    {
                                        // The unit type is found from the definition's
                                        // ParameterType; types GetUnitType does not list give
                                        // UT_Undefined and keep two decimals.
                                        UnitType unitType = GetUnitType(parameter.Definition.ParameterType);

                                        if (unitType != UnitType.UT_Undefined)
                                        {
                                            // Format options come from the document that owns the
                                            // parameter's element.
                                            Units units = parameter.Element.Document.GetUnits();
                                            FormatOptions fo = null;
                                            try
                                            {
                                                fo = units.GetFormatOptions(unitType);
                                            }
                                            catch { }
                                            if (fo != null)
                                            {
                                                double formatOptionsAccuracy = fo.GetRounding();
                                                // Same decimal-count reading as in
                                                // ConvertFromApiWithRounding: separator, then
                                                // exponent, then whole-number step.
                                                string[] stringlen = formatOptionsAccuracy.ToString().Split(new char[] { '.', ',' });
                                                if (stringlen.Length == 2)
                                                    decimalsToRound = stringlen[1].Length;
                                                else if (stringlen.Length == 1)
                                                {
                                                    string[] exp = stringlen[0].Split(new char[] { 'E', 'e' });
                                                    if (exp.Length == 2)
                                                    {
                                                        try
                                                        {
                                                            int zeros = int.Parse(exp[1]);
                                                            if (zeros < 0)
                                                                decimalsToRound = zeros * -1;
                                                        }
                                                        catch { }
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            value = RoundOff(value, int.Parse(exp[0]));
                                                        }
                                                        catch { }

                                                        decimalsToRound = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }

                    // The count is stored for non-double parameters too, at the default of two.
                    // Add cannot meet a key that is already present, because a hit took the other
                    // branch.
                    if (parameterDisplayUnitType != null)
                        parameterDisplayUnitType.Add(parameter.DisplayUnitType, decimalsToRound);
                }
                return Math.Round(value + 1E-15, decimalsToRound);
            }
            catch
            {
                // Any exception gives 0, not the rounded raw number the document overloads fall
                // back to.
                return 0;
            }
        }

        /// <summary>
        /// Converts through the project's units for ut; displayUnitType only picks the rounding.
        /// </summary>
        public static double CovertFromApiWithRounding(
            double number,
            DisplayUnitType displayUnitType,
            UnitType ut,
            Document document)
        {
            // Follows the same steps as ConvertFromApiWithRounding with
            // useDisplayUnitsForConversion false, except that ut goes to GetFormatOptions even
            // when it is UT_Undefined; a throw there is swallowed and leaves two decimals.
            int decimalsToRound = 2;
            double value = 0;

            try
            {
                if (document != null)
                {
                    value = CovertFromAPI(document, ut, number);
                    try
                    {
                        if (displayUnitType != DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES 
                            && displayUnitType != DisplayUnitType.DUT_FRACTIONAL_INCHES 
                            && displayUnitType != DisplayUnitType.DUT_RISE_OVER_INCHES 
                            && displayUnitType != DisplayUnitType.DUT_RISE_OVER_FOOT)
                        {
                            Units units = document.GetUnits();
                            FormatOptions fo = null;
                            try
                            {
                                fo = units.GetFormatOptions(ut);
                            }
                            catch { }
                            if (fo != null)
                            {
                                double formatOptionsAccuracy = fo.GetRounding();
                                string[] stringlen = formatOptionsAccuracy.ToString().Split(new char[] { '.', ',' });
                                if (stringlen.Length == 2)
                                    decimalsToRound = stringlen[1].Length;
                                else if (stringlen.Length == 1)
                                {
                                    string[] exp = stringlen[0].Split(new char[] { 'E', 'e' });
                                    if (exp.Length == 2)
                                    {
                                        try
                                        {
                                            int zeros = int.Parse(exp[1]);
                                            if (zeros < 0)
                                                decimalsToRound = zeros * -1;
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            value = RoundOff(value, int.Parse(exp[0]));
                                        }
                                        catch { }

                                        decimalsToRound = 0;
                                    }
                                }
                            }
                        }
                    }
                    catch { }

                    return Math.Round(value + 1E-15, decimalsToRound);
                }
            }
            catch { }
            // Fallback as in ConvertFromApiWithRounding: the number stays in internal units,
            // rounded to two decimals.
            return Math.Round(number, 2);
        }

        /// <summary>
        /// Variation of CovertFromAPI() with rounding.
        /// </summary>
        public static double CovertFromApiWithRoundingLengthOnly(
            double number,
            DisplayUnitType displayUnitType,
            UnitType ut,
            Document document)
        {
            // The value is always converted with the project's length display unit, whatever ut
            // is, while the decimal count still comes from ut's format options and displayUnitType
            // only decides whether they are read. Example: with length in millimeters, 2 ft
            // becomes 609.6 before rounding.
            int decimalsToRound = 2;
            double value = 0;

            try
            {
                if (document != null)
                {
                    value = CovertFromAPI(document, UnitType.UT_Length, number);
                    try
                    {
                        if (displayUnitType != DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES && displayUnitType != DisplayUnitType.DUT_FRACTIONAL_INCHES && displayUnitType != DisplayUnitType.DUT_RISE_OVER_INCHES && displayUnitType != DisplayUnitType.DUT_RISE_OVER_FOOT)
                        {
                            Units units = document.GetUnits();
                            FormatOptions fo = null;
                            try
                            {
                                fo = units.GetFormatOptions(ut);
                            }
                            catch { }
                            if (fo != null)
                            {
                                double formatOptionsAccuracy = fo.GetRounding();
                                string[] stringlen = formatOptionsAccuracy.ToString().Split(new char[] { '.', ',' });
                                if (stringlen.Length == 2)
                                    decimalsToRound = stringlen[1].Length;
                                else if (stringlen.Length == 1)
                                {
                                    string[] exp = stringlen[0].Split(new char[] { 'E', 'e' });
                                    if (exp.Length == 2)
                                    {
                                        try
                                        {
                                            int zeros = int.Parse(exp[1]);
                                            if (zeros < 0)
                                                decimalsToRound = zeros * -1;
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            value = RoundOff(value, int.Parse(exp[0]));
                                        }
                                        catch { }

                                        decimalsToRound = 0;
                                    }
                                }
                            }
                        }
                    }
                    catch { }

                    return Math.Round(value + 1E-15, decimalsToRound);
                }
            }
            catch { }
            return Math.Round(number, 2);
        }

        public static int GetDispalyUnitRounding(
            UnitType ut,
            Document document)
        {
            // The project's own display unit for ut decides whether rounding is read. This lookup
            // sits outside any try, so its exceptions reach the caller, while the overload it
            // calls swallows its own.
            return GetDispalyUnitRounding(
            document.GetUnits().GetFormatOptions(ut).DisplayUnits, ut, document);
        }

        public static string GetDecimalPlacesFormat(int decimalPlaces)
        {
            // Builds a composite format for string.Format with one optional digit per place.
            // Example: 3 gives {0:0.###}, so 1.5 prints as 1.5 and 1.23456 as 1.235.
            string decimalStr = "{0:0.";
            for (int i = 0; i < decimalPlaces; i++)
            {
                decimalStr += "#";
            }

            decimalStr += "}";

            return decimalStr;
        }

        /// <summary>
        /// Variation of CovertFromApiWithRounding() with display and unit type.
        /// </summary>
        public static int GetDispalyUnitRounding(
            DisplayUnitType displayUnitType,
            UnitType ut,
            Document document)
        {
            // Returns only the count, read from the rounding text as in
            // ConvertFromApiWithRounding. A whole-number rounding gives 0 with no step rounding,
            // since there is no value here to round; fractional or rise units, unreadable format
            // options and exceptions give 2.
            int decimalsToRound = 2;

            try
            {
                if (displayUnitType != DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES
                    && displayUnitType != DisplayUnitType.DUT_FRACTIONAL_INCHES
                    && displayUnitType != DisplayUnitType.DUT_RISE_OVER_INCHES
                    && displayUnitType != DisplayUnitType.DUT_RISE_OVER_FOOT)
                {
                    Units units = document.GetUnits();
                    FormatOptions fo = null;
                    try
                    {
                        fo = units.GetFormatOptions(ut);
                    }
                    catch { }
                    // Format options that cannot be read end the method early with two decimals.
                    if (fo == null)
                        return decimalsToRound;
                    double formatOptionsAccuracy = fo.GetRounding();
                    string[] stringlen = formatOptionsAccuracy.ToString().Split(new char[] { '.', ',' });
                    if (stringlen.Length == 2)
                        decimalsToRound = stringlen[1].Length;
                    else if (stringlen.Length == 1)
                    {
                        string[] exp = stringlen[0].Split(new char[] { 'E', 'e' });
                        if (exp.Length == 2)
                        {
                            try
                            {
                                int zeros = int.Parse(exp[1]);
                                if (zeros < 0)
                                    decimalsToRound = zeros * -1;
                            }
                            catch { }
                        }
                        else
                        {
                            // A whole-number rounding such as 5 means no decimals.
                            decimalsToRound = 0;
                        }
                    }
                }
            }
            catch { }

            return decimalsToRound;
        }
        /// <summary>
        /// Variation of CovertFromAPI() with rounding.
        /// </summary>
        public static double ConvertFromApiWithRounding(
            double number,
            DisplayUnitType displayUnitType,
            UnitType ut,
            Document document)
        {
            // Same steps and fallbacks as CovertFromApiWithRounding with the same four arguments.
            int decimalsToRound = 2;
            double value = 0;

            try
            {
                if (document != null)
                {
                    value = CovertFromAPI(document, ut, number);
                    try
                    {
                        if (displayUnitType != DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES && displayUnitType != DisplayUnitType.DUT_FRACTIONAL_INCHES && displayUnitType != DisplayUnitType.DUT_RISE_OVER_INCHES && displayUnitType != DisplayUnitType.DUT_RISE_OVER_FOOT)
                        {
                            Units units = document.GetUnits();
                            FormatOptions fo = null;
                            try
                            {
                                fo = units.GetFormatOptions(ut);
                            }
                            catch { }
                            if (fo != null)
                            {
                                double formatOptionsAccuracy = fo.GetRounding();
                                string[] stringlen = formatOptionsAccuracy.ToString().Split(new char[] { '.', ',' });
                                if (stringlen.Length == 2)
                                    decimalsToRound = stringlen[1].Length;
                                else if (stringlen.Length == 1)
                                {
                                    string[] exp = stringlen[0].Split(new char[] { 'E', 'e' });
                                    if (exp.Length == 2)
                                    {
                                        try
                                        {
                                            int zeros = int.Parse(exp[1]);
                                            if (zeros < 0)
                                                decimalsToRound = zeros * -1;
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            value = RoundOff(value, int.Parse(exp[0]));
                                        }
                                        catch { }

                                        decimalsToRound = 0;
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                    return Math.Round(value + 1E-15, decimalsToRound);
                }
            }
            catch { }
            return Math.Round(number, 2);
        }

        /// <summary>
        /// Rounds d to the nearest whole multiple of step and always returns an integral value.
        /// For example, with d = 23 and step = 10 the result is 20.
        /// </summary>
        private static double RoundOff(double d, int step)
        {
            // The 0.000001 nudges exact midpoints upward before the division. The result is cast
            // to int, so values above int.MaxValue overflow. A step of 0 divides to infinity or
            // NaN, and the int cast then gives an undefined value, not an exception.
            return Convert.ToDouble((int)Math.Round((d + 0.000001) / step) * step);
        }

        /// <summary>
        /// Maps a parameter's ParameterType to the UnitType of the same name, whose format options
        /// supply the rounding in CovertFromApiWithRounding(Parameter, ...). Any type not listed,
        /// such as Text or Integer, gives UT_Undefined, and the caller then keeps two decimals.
        /// </summary>
        private static Autodesk.Revit.DB.UnitType GetUnitType(Autodesk.Revit.DB.ParameterType parameterType)
        {
            try
            {
                switch (parameterType)
                {
                    case Autodesk.Revit.DB.ParameterType.Angle:

                        return Autodesk.Revit.DB.UnitType.UT_Angle;
                    case Autodesk.Revit.DB.ParameterType.Area:

                        return Autodesk.Revit.DB.UnitType.UT_Area;
                    case Autodesk.Revit.DB.ParameterType.AreaForce:

                        return Autodesk.Revit.DB.UnitType.UT_AreaForce;
                    case Autodesk.Revit.DB.ParameterType.AreaForcePerLength:

                        return Autodesk.Revit.DB.UnitType.UT_AreaForcePerLength;
                    case Autodesk.Revit.DB.ParameterType.ColorTemperature:

                        return Autodesk.Revit.DB.UnitType.UT_Color_Temperature;
                    case Autodesk.Revit.DB.ParameterType.Currency:

                        return Autodesk.Revit.DB.UnitType.UT_Currency;
                    case Autodesk.Revit.DB.ParameterType.ElectricalApparentPower:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Apparent_Power;
                    case Autodesk.Revit.DB.ParameterType.ElectricalCableTraySize:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_CableTraySize;
                    case Autodesk.Revit.DB.ParameterType.ElectricalConduitSize:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_ConduitSize;
                    case Autodesk.Revit.DB.ParameterType.ElectricalCurrent:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Current;
                    case Autodesk.Revit.DB.ParameterType.ElectricalDemandFactor:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Demand_Factor;
                    case Autodesk.Revit.DB.ParameterType.ElectricalEfficacy:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Efficacy;
                    case Autodesk.Revit.DB.ParameterType.ElectricalFrequency:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Frequency;
                    case Autodesk.Revit.DB.ParameterType.ElectricalIlluminance:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Illuminance;
                    case Autodesk.Revit.DB.ParameterType.ElectricalLuminance:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminance;
                    case Autodesk.Revit.DB.ParameterType.ElectricalLuminousFlux:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Flux;
                    case Autodesk.Revit.DB.ParameterType.ElectricalLuminousIntensity:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Luminous_Intensity;
                    case Autodesk.Revit.DB.ParameterType.ElectricalPotential:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Potential;
                    case Autodesk.Revit.DB.ParameterType.ElectricalPower:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Power;
                    case Autodesk.Revit.DB.ParameterType.ElectricalPowerDensity:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Power_Density;
                    case Autodesk.Revit.DB.ParameterType.ElectricalTemperature:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Temperature;
                    case Autodesk.Revit.DB.ParameterType.ElectricalWattage:

                        return Autodesk.Revit.DB.UnitType.UT_Electrical_Wattage;
                    case Autodesk.Revit.DB.ParameterType.Force:

                        return Autodesk.Revit.DB.UnitType.UT_Force;
                    case Autodesk.Revit.DB.ParameterType.ForceLengthPerAngle:

                        return Autodesk.Revit.DB.UnitType.UT_ForceLengthPerAngle;
                    case Autodesk.Revit.DB.ParameterType.ForcePerLength:

                        return Autodesk.Revit.DB.UnitType.UT_ForcePerLength;
                    case Autodesk.Revit.DB.ParameterType.HVACAirflow:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow;
                    case Autodesk.Revit.DB.ParameterType.HVACAirflowDensity:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Density;
                    case Autodesk.Revit.DB.ParameterType.HVACAirflowDividedByCoolingLoad:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load;
                    case Autodesk.Revit.DB.ParameterType.HVACAirflowDividedByVolume:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow_Divided_By_Volume;
                    case Autodesk.Revit.DB.ParameterType.HVACAreaDividedByCoolingLoad:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Cooling_Load;
                    case Autodesk.Revit.DB.ParameterType.HVACAreaDividedByHeatingLoad:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Area_Divided_By_Heating_Load;
                    case Autodesk.Revit.DB.ParameterType.HVACCoefficientOfHeatTransfer:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_CoefficientOfHeatTransfer;
                    case Autodesk.Revit.DB.ParameterType.HVACCoolingLoad:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load;
                    case Autodesk.Revit.DB.ParameterType.HVACCoolingLoadDividedByArea:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Area;
                    case Autodesk.Revit.DB.ParameterType.HVACCoolingLoadDividedByVolume:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume;
                    case Autodesk.Revit.DB.ParameterType.HVACCrossSection:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_CrossSection;
                    case Autodesk.Revit.DB.ParameterType.HVACDensity:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Density;
                    case Autodesk.Revit.DB.ParameterType.HVACDuctSize:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_DuctSize;
                    case Autodesk.Revit.DB.ParameterType.HVACEnergy:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Energy;
                    case Autodesk.Revit.DB.ParameterType.HVACFactor:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Factor;
                    case Autodesk.Revit.DB.ParameterType.HVACFriction:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Friction;
                    case Autodesk.Revit.DB.ParameterType.HVACHeatGain:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_HeatGain;
                    case Autodesk.Revit.DB.ParameterType.HVACHeatingLoad:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load;
                    case Autodesk.Revit.DB.ParameterType.HVACHeatingLoadDividedByArea:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Area;
                    case Autodesk.Revit.DB.ParameterType.HVACHeatingLoadDividedByVolume:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Heating_Load_Divided_By_Volume;
                    case Autodesk.Revit.DB.ParameterType.HVACPower:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Power;
                    case Autodesk.Revit.DB.ParameterType.HVACPowerDensity:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Power_Density;
                    case Autodesk.Revit.DB.ParameterType.HVACPressure:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Pressure;
                    case Autodesk.Revit.DB.ParameterType.HVACRoughness:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Roughness;
                    case Autodesk.Revit.DB.ParameterType.HVACSlope:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Slope;
                    case Autodesk.Revit.DB.ParameterType.HVACTemperature:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Temperature;
                    case Autodesk.Revit.DB.ParameterType.HVACVelocity:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Velocity;
                    case Autodesk.Revit.DB.ParameterType.HVACViscosity:

                        return Autodesk.Revit.DB.UnitType.UT_HVAC_Viscosity;
                    case Autodesk.Revit.DB.ParameterType.Length:

                        return Autodesk.Revit.DB.UnitType.UT_Length;
                    case Autodesk.Revit.DB.ParameterType.LinearForce:

                        return Autodesk.Revit.DB.UnitType.UT_LinearForce;
                    case Autodesk.Revit.DB.ParameterType.LinearForceLengthPerAngle:

                        return Autodesk.Revit.DB.UnitType.UT_LinearForceLengthPerAngle;
                    case Autodesk.Revit.DB.ParameterType.LinearForcePerLength:

                        return Autodesk.Revit.DB.UnitType.UT_LinearForcePerLength;
                    case Autodesk.Revit.DB.ParameterType.LinearMoment:

                        return Autodesk.Revit.DB.UnitType.UT_LinearMoment;
                    case Autodesk.Revit.DB.ParameterType.Moment:

                        return Autodesk.Revit.DB.UnitType.UT_Moment;
                    case Autodesk.Revit.DB.ParameterType.PipeSize:

                        return Autodesk.Revit.DB.UnitType.UT_PipeSize;
                    case Autodesk.Revit.DB.ParameterType.PipingDensity:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Density;
                    case Autodesk.Revit.DB.ParameterType.PipingFlow:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Flow;
                    case Autodesk.Revit.DB.ParameterType.PipingFriction:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Friction;
                    case Autodesk.Revit.DB.ParameterType.PipingPressure:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Pressure;
                    case Autodesk.Revit.DB.ParameterType.PipingRoughness:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Roughness;
                    case Autodesk.Revit.DB.ParameterType.PipingSlope:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Slope;
                    case Autodesk.Revit.DB.ParameterType.PipingTemperature:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Temperature;
                    case Autodesk.Revit.DB.ParameterType.PipingVelocity:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Velocity;
                    case Autodesk.Revit.DB.ParameterType.PipingViscosity:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Viscosity;
                    case Autodesk.Revit.DB.ParameterType.PipingVolume:

                        return Autodesk.Revit.DB.UnitType.UT_Piping_Volume;
                    case Autodesk.Revit.DB.ParameterType.ReinforcementLength:

                        return Autodesk.Revit.DB.UnitType.UT_Reinforcement_Length;
                    case Autodesk.Revit.DB.ParameterType.ReinforcementVolume:

                        return Autodesk.Revit.DB.UnitType.UT_Reinforcement_Volume;
                    case Autodesk.Revit.DB.ParameterType.Slope:

                        return Autodesk.Revit.DB.UnitType.UT_Slope;
                    case Autodesk.Revit.DB.ParameterType.Stress:

                        return Autodesk.Revit.DB.UnitType.UT_Stress;
                    case Autodesk.Revit.DB.ParameterType.ThermalExpansion:

                        return Autodesk.Revit.DB.UnitType.UT_ThermalExpansion;
                    case Autodesk.Revit.DB.ParameterType.UnitWeight:

                        return Autodesk.Revit.DB.UnitType.UT_UnitWeight;
                    case Autodesk.Revit.DB.ParameterType.Volume:

                        return Autodesk.Revit.DB.UnitType.UT_Volume;
                    case Autodesk.Revit.DB.ParameterType.WireSize:

                        return Autodesk.Revit.DB.UnitType.UT_WireSize;
                    default:

                        return Autodesk.Revit.DB.UnitType.UT_Undefined;
                }
            }
            catch (Exception)
            {
            }
            return Autodesk.Revit.DB.UnitType.UT_Undefined;
        }

        /// <summary>
        /// Reads a length written as feet-and-inch text, as CovertFromAPI_Fractional writes it and
        /// as imperial type and family names give a width (e.g. 2' - 0", 24"), into internal
        /// units (feet). Text that holds no such length gives 0.
        /// </summary>
        public static double CovertToRevit(string value)
        {
            // The check runs the same patterns as the parser, so text that fails it would also
            // give 0 there.
            if (IsFractionalValue(value))
                return ConvertFractionalStringToApi(value);
            return 0;
        }

        /// <summary>
        /// Convert one length fractional string to internal API values (feet).
        /// </summary>
        /// <param name="fractionalString">Text in format 20'-15 3/16'', 16'', 5'-13'' , 2'-0'' , 1'', 3/16''</param>
        public static double ConvertFractionalStringToApi(string fractionalString)
        {
            string val = fractionalString;
            val = PrepareStringForConversion(val);
            // Normalized text is tried against the patterns in a fixed order; the first match
            // fills some of the four parts and the rest stay empty. Example: 20' - 5 3/16"
            // normalizes to 20'-5 3/16", fails the earlier shapes, matches the feet, inches and
            // fraction shape, and gives 20 + (5 + 3/16) / 12 = 20.4323 ft.
            if (CheckStringForFractions(val))
            {
                string feets = string.Empty;
                string fulllInches = string.Empty;
                string numerator = string.Empty;
                string denominator = string.Empty;

                // parseOk stays true while no pattern has matched; each branch clears it, which
                // also skips every later branch.
                bool parseOk = true;
                Regex regx = new Regex(@"(?:^(?:\d+)*(?:\'))$");

                // case with feet only '
                if (regx.IsMatch(val))
                {
                    // Example: 20' gives 20 ft. The digits are optional in the pattern, so a bare
                    // ' also passes and gives 0.
                    feets = val.Replace('\'', ' ').Trim();
                    parseOk = false;
                }

                // Only inches "
                if (parseOk)
                {
                    regx = new Regex("(?:^(?:\\d+)*(?:\\x22))$");
                    if (regx.IsMatch(val))
                    {
                        // Example: 16" gives 16 / 12 = 1.3333 ft.
                        fulllInches = val.Replace('\"', ' ').Trim();
                        parseOk = false;
                    }
                }

                // Only fraction "
                if (parseOk)
                {
                    regx = new Regex(@"(?:(?:(?:^\d+)+(\/))+(?:(?:\d+)*(?:\x22))$)");
                    if (regx.IsMatch(val))
                    {
                        // Example: 3/16" splits on the slash into 3 and 16", giving 3/16 inch,
                        // 0.015625 ft.
                        string[] s = val.Split('/');

                        if (s.Length == 2)
                        {
                            // no feets, no full inches
                            numerator = s[0].Trim();
                            denominator = s[1].Replace('\"', ' ').Trim();
                            parseOk = false;
                        }
                    }
                }

                // Feet only no inches
                if (parseOk)
                {
                    // 20'-0"
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:\d+)*(?:\x22)$)");
                    if (regx.IsMatch(val))
                    {
                        // Example: 5'-13" splits on the dash into 5' and 13", giving 5 + 13/12 =
                        // 6.0833 ft; inch counts of 12 or more are taken as they are. This is also
                        // the shape of CovertFromAPI_Fractional's whole-inch output after
                        // normalizing.
                        string[] s = val.Split('-');
                        if (s.Length == 2)
                        {
                            feets = s[0].Replace('\'', ' ').Trim();
                            fulllInches = s[1].Replace('\"', ' ').Trim();
                            parseOk = false;
                        }
                    }
                }

                // Feet and fraction of inch
                if (parseOk)
                {
                    // 20'-3/16"
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:(?:\d+)+(\/)+(?:\d+))*(?:\x22)$)");
                    if (regx.IsMatch(val))
                    {
                        // Example: 20'-3/16" gives 20 ft plus 3/16 inch, 20.0156 ft.
                        string[] s = val.Split('-');
                        if (s.Length == 2)
                        {
                            feets = s[0].Replace('\'', ' ').Trim();
                            string[] a = s[1].Split('/');
                            if (a.Length == 2)
                            {
                                numerator = a[0].Trim();
                                denominator = a[1].Replace('\"', ' ').Trim();
                                parseOk = false;
                            }
                        }
                    }
                }

                // 20' - 5 3"
                if (parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:\d+)+(\s))+(?:(?:\d+)*(?:\x22)$)");
                    if (regx.IsMatch(val))
                    {
                        // Normalizing leaves exactly one space, between the whole inches and the
                        // second number, so the split gives two pieces.
                        string[] s = val.Split(' ');
                        if (s.Length == 2)
                        {
                            string[] a = s[0].Split('-');
                            if (a.Length == 2)
                            {
                                feets = a[0].Replace('\'', ' ').Trim();
                                fulllInches = a[1].Trim();
                                // The number after the space goes into numerator with no
                                // denominator; GetInchesDecimal then divides it by its default of
                                // 1.
                                numerator = s[1].Replace('\"', ' ').Trim();
                                parseOk = false;
                            }
                        }
                    }
                }

                // 20' - 5 3/16"
                if (parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:\d+)+(\s))+(?:(?:\d+)+(\/)+(?:\d+)*(?:\x22)$)");
                    if (regx.IsMatch(val))
                    {
                        string[] s = val.Split(' ');
                        if (s.Length == 2)
                        {
                            string[] a = s[0].Split('-');
                            string[] b = s[1].Split('/');
                            if (a.Length == 2 && b.Length == 2)
                            {
                                feets = a[0].Replace('\'', ' ').Trim();
                                fulllInches = a[1].Trim();
                                numerator = b[0].Trim();
                                denominator = b[1].Replace('\"', ' ').Trim();
                            }

                            // parseOk is cleared even when the dash or slash split does not give
                            // two parts; the parts then stay empty and the result is 0.
                            parseOk = false;
                        }
                    }
                }

                // 5 3/16"
                if (parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\s))+(?:(?:\d+)+(\/)+(?:\d+)*(?:\x22)$)");
                    if (regx.IsMatch(val))
                    {
                        string[] s = val.Split(' ');
                        if (s.Length == 2)
                        {
                            string[] a = s[1].Split('/');
                            if (a.Length == 2)
                            {
                                // Example: 5 3/16" gives 5 + 3/16 = 5.1875 inches, 0.4323 ft.
                                fulllInches = s[0].Trim();
                                numerator = a[0].Trim();
                                denominator = a[1].Replace('\"', ' ').Trim();
                                parseOk = false;
                            }
                        }
                    }
                }

                // 5 3"
                if (parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\s))+(?:(?:\d+)*(?:\x22)$)");
                    if (regx.IsMatch(val))
                    {
                        string[] s = val.Split(' ');
                        if (s.Length == 2)
                        {
                            fulllInches = s[0].Trim();
                            numerator = s[1].Replace('\"', ' ').Trim();
                            parseOk = false;
                        }
                    }
                }

                // Once all regular expression are over then try to get the values
                if (!parseOk)
                {
                    return GetInchesDecimal(feets, fulllInches, numerator, denominator);
                }
            }

            // Reached when no pattern matches; text starting with a minus sign is one such case,
            // since every pattern needs a digit or a foot mark first.
            return 0.0;
        }

        private static string PrepareStringForConversion(string val)
        {
            // Normalizes spacing so the patterns meet only one form: runs of spaces become one,
            // spaces next to '/', '-' and '"' are removed and doubled dashes are merged. Example:
            // 20'  -  5 3 / 16 " becomes 20'-5 3/16".
            val = val.Trim();
            // Spaces are collapsed first, so each later loop has only single spaces to remove.
            // Each loop repeats until its pair is gone, and every replacement shortens the text,
            // so the loops end.
            while (val.Contains("  "))
            {
                val = val.Replace("  ", " ");
            }

            while (val.Contains("/ "))
            {
                val = val.Replace("/ ", "/");
            }

            while (val.Contains(" /"))
            {
                val = val.Replace(" /", "/");
            }

            while (val.Contains("--"))
            {
                val = val.Replace("--", "-");
            }

            // Spaces next to a dash go, but spaces before a foot mark stay, so 20 '-5" matches no
            // pattern.
            while (val.Contains(" -"))
            {
                val = val.Replace(" -", "-");
            }

            while (val.Contains("- "))
            {
                val = val.Replace("- ", "-");
            }

            // Every pattern ends with the inch mark at the end of the text and allows no space
            // before it, which these two loops ensure.
            while (val.Contains("\" "))
            {
                val = val.Replace("\" ", "\"");
            }

            while (val.Contains(" \""))
            {
                val = val.Replace(" \"", "\"");
            }

            return val;
        }

        private static double GetInchesDecimal(string feetsS, string fullInches, string numeratorS, string denominatorS)
        {
            // Empty parts keep these defaults, so a missing fraction adds 0 / 1. Example: empty
            // feet with 5, 3 and 16 gives (5 + 3/16) / 12 = 0.4323 ft.
            double feet = 0.0;
            double inch = 0.0;
            double numerator = 0.0;
            double denominator = 1.0;

            if (!string.IsNullOrEmpty(feetsS))
            {
                try
                {
                    // TryParse uses the current culture; the patterns let only plain digits
                    // through, so the culture does not change the result.
                    double.TryParse(feetsS, out feet);
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(fullInches))
            {
                try
                {
                    double.TryParse(fullInches, out inch);
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(numeratorS))
            {
                try
                {
                    double.TryParse(numeratorS, out numerator);
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(denominatorS))
            {
                try
                {
                    double.TryParse(denominatorS, out denominator);
                }
                catch
                {
                }
            }

            return feet + (inch + numerator / denominator) / 12.0;
        }

        public static bool CheckStringForFractions(string exp)
        {
            try
            {
                // Accepts the same nine shapes ConvertFractionalStringToApi parses; a shape added
                // to one list and not the other makes IsFractionalValue accept text that converts
                // to 0, or reject text the parser could read. Null text throws in
                // PrepareStringForConversion and returns false.
                exp = PrepareStringForConversion(exp);

                // Here parseOk means a shape has matched, the opposite of its use in
                // ConvertFractionalStringToApi.
                bool parseOk = false;
                Regex regx = null;
                // case with feet only '
                if (!parseOk)
                {
                    regx = new Regex(@"(?:^(?:\d+)*(?:\'))$");
                    parseOk = regx.IsMatch(exp);
                }

                // Only inches "
                if (!parseOk)
                {
                    regx = new Regex(@"(?:^(?:\d+)*(?:\x22))$");
                    parseOk = regx.IsMatch(exp);
                }

                // Only fraction "
                if (!parseOk)
                {
                    regx = new Regex(@"(?:(?:(?:^\d+)+(\/))+(?:(?:\d+)*(?:\x22))$)");
                    parseOk = regx.IsMatch(exp);
                }

                // Feet only no inches
                if (!parseOk)
                {
                    // 20'-0"
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:\d+)*(?:\x22)$)");
                    parseOk = regx.IsMatch(exp);
                }

                // Feet and fraction of inch
                if (!parseOk)
                {
                    // 20'-3/16"
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:(?:\d+)+(\/)+(?:\d+))*(?:\x22)$)");
                    parseOk = regx.IsMatch(exp);
                }

                // 20' - 5 3"
                if (!parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:\d+)+(\s))+(?:(?:\d+)*(?:\x22)$)");
                    parseOk = regx.IsMatch(exp);
                }

                // 20' - 5 3/16"
                if (!parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\')+(\-)+(?:\d+)+(\s))+(?:(?:\d+)+(\/)+(?:\d+)*(?:\x22)$)");
                    parseOk = regx.IsMatch(exp);
                }

                // 5 3/16"
                if (!parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\s))+(?:(?:\d+)+(\/)+(?:\d+)*(?:\x22)$)");
                    parseOk = regx.IsMatch(exp);
                }

                // 5 3"
                if (!parseOk)
                {
                    regx = new Regex(@"(?:(?:^\d+)+(\s))+(?:(?:\d+)*(?:\x22)$)");
                    parseOk = regx.IsMatch(exp);
                }

                return parseOk;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// перевод градусов в радианы
        /// </summary>
        public static double DegreesToRadians(double degrees)
        {
            // Example: 90 gives π/2, about 1.5708.
            return (degrees / 180) * Math.PI;
        }

        /// <summary>
        /// и наоборот из радиан в градусы
        /// </summary>
        public static double RadiansToDegrees(double radians)
        {
            // Example: π gives 180.
            return (radians * 180) / Math.PI;
        }

        /// <summary>
        /// возвращает текущую единицу отображения для заданного типа единиц
        /// </summary>
        public static DisplayUnitType GetDisplayUnitType(Autodesk.Revit.DB.Document doc, UnitType ut)
        {
            try
            {
                // Any exception from the lookup falls back to DUT_DECIMAL_FEET.
                return doc.GetUnits().GetFormatOptions(ut).DisplayUnits;
            }
            catch { }

            return DisplayUnitType.DUT_DECIMAL_FEET;
        }

        public static DisplayUnitType GetDisplayUnitTypeWithoutFractions(Document doc, UnitType ut)
        {
            try
            {
                DisplayUnitType dut = doc.GetUnits().GetFormatOptions(ut).DisplayUnits;

                // Fractional units map to the decimal unit with the same factor in
                // ImperialDutRatio, 1 for feet and 12 for inches, so converted numbers are
                // unchanged and only the text form loses its fractions.
                if (dut == DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES)
                    dut = DisplayUnitType.DUT_DECIMAL_FEET;
                else if (dut == DisplayUnitType.DUT_FRACTIONAL_INCHES)
                    dut = DisplayUnitType.DUT_DECIMAL_INCHES;

                return dut;
            }
            catch { }

            return DisplayUnitType.DUT_DECIMAL_FEET;
        }

        /// <summary>
        /// перевод значения (дробная строка футов и дюймов или число в единицах длины документа)
        /// во внутренние единицы
        /// </summary>
        public double ConvertToApiLengthGeneral(Document doc, object value)
        {
            // The only instance member, though it reads no state. Fraction text is read as feet
            // and inches whatever the project's units; any other text is parsed as a number in the
            // project's length display unit. Example: with millimeters, "1000" gives 3.2808 ft. A
            // null value, unparsable text or any exception gives 0.
            double result = 0;

            try
            {
                string val = value.ToString();

                if (IsFractionalValue(val))
                {
                    result = ConvertFractionalStringToApi(val);
                }
                else
                {
                    double v;
                    if (TryParse(val, out v))
                    {
                        result = CovertToAPI(v, doc, UnitType.UT_Length);
                    }
                }

                return result;
            }
            catch { }
            return result;

        }

        public static bool TryParse(string value, out double result)
        {
            // Normalizes to invariant form before parsing: commas are dropped when they are the
            // culture's group separator, and the culture's decimal separator becomes '.'. Example:
            // in a culture with ',' as decimal separator, "12,5" becomes "12.5" and parses as
            // 12.5; in en-US, "1,234.5" becomes "1234.5".
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                value = value.Replace(",", "");

            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".")
                value = value.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");

            // NumberStyles.Float allows surrounding whitespace, a leading sign, a decimal point
            // and an exponent but no group separators, hence their removal above.
            if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result))
                return true;

            return false;
        }

        public static string ConvertFromApiToVisibleStringValue(double value, Document doc, UnitType unitType)
        {
            try
            {
                // Formats with the project's unit settings for unitType and appends the unit
                // symbol to the text.
                FormatValueOptions opt = new FormatValueOptions();
                opt.AppendUnitSymbol = true;

                return UnitFormatUtils.FormatValueToString(doc.GetUnits(), unitType, value, false, true, opt);
            }
            catch { }
            // On any exception the internal value itself is printed in the current culture, with
            // no unit symbol.
            return value.ToString();
        }

        public static double ConvertToApiFromVisibleStringValue(string value, Document doc, UnitType unitType)
        {
            double converted = 0;
            try
            {
                // Blank text and text UnitFormatUtils cannot parse are not reported here, so
                // callers cannot tell them from a real 0; the ref overload below reports parse
                // failures.
                if (!string.IsNullOrWhiteSpace(value))
                    UnitFormatUtils.TryParse(doc.GetUnits(), unitType, value, out converted);
            }
            catch { }
            return converted;
        }

        public static double ConvertToApiFromVisibleStringValue(string value, Document doc, UnitType unitType, ref bool converted)
        {
            // converted is only ever set to false, never to true, so the caller must set it to
            // true before the call; blank text leaves it unchanged and returns 0.
            double result = 0;
            try
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (!UnitFormatUtils.TryParse(doc.GetUnits(), unitType, value, out result))
                        converted = false;
                }
            }
            catch
            {
                converted = false;
            }

            return result;
        }
    }
}
