/*
 * Tests the MyUnit helpers that convert Revit's internal values (feet, radians, kelvin, as the
 * cases show) to and from project display units. They also cover rounding to the project accuracy,
 * feet-and-fractional-inch text, and text as the project shows it. Each test builds its own
 * documents through Doc, usually by way of the Metric or Imperial presets, so no state is shared
 * between tests. The XML model is written to a temporary file, read back with ModelFile.Read and
 * then deleted.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;
using FenveRex.UnitUtilities;
using Xunit;

namespace Tests.UnitUtilities
{
    public class MyUnitTests
    {
        // A stand-in document with the given unit settings (format: stubs/RevitAPI/DB/Units.cs) and one
        // element (id 1) holding a length and a plain number.
        static Document Doc(string system, params string[] formats)
        {
            string xml = "<model><Units system='" + system + "'>";
            foreach (string f in formats)
            {
                // Each format is "unitType displayUnits accuracy" separated by single spaces, and
                // p[0] to p[2] are read in that order, so a format with fewer than three parts
                // throws.
                string[] p = f.Split(' ');
                xml += "<Format unitType='" + p[0] + "' displayUnits='" + p[1] + "' accuracy='" + p[2] + "' />";
            }
            // Length stores 1.1 internal feet, which is 335.28 mm, and Count stores 2.345; the
            // rounding tests rely on both values.
            xml += "</Units><element id='1' name='Beam'>"
                + "<param name='Length' storage='Double' value='1.1' type='Length' />"
                + "<param name='Count' storage='Double' value='2.345' type='Number' /></element></model>";
            // The temporary file lives only for the Read call, which takes a path rather than
            // text.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            Document doc = ModelFile.Read(path);
            File.Delete(path);
            return doc;
        }

        /// <summary>
        /// Only the length accuracy varies: tests pass "5" or "1" to change how 335.28 mm rounds.
        /// Piping temperature is set to Fahrenheit and HVAC temperature to Celsius, so one document
        /// exercises both scales.
        /// </summary>
        static Document Metric(string lengthAccuracy = "0.1")
        {
            return Doc("metric", "UT_Length DUT_MILLIMETERS " + lengthAccuracy, "UT_Area DUT_SQUARE_METERS 0.01",
                "UT_Volume DUT_CUBIC_METERS 0.001", "UT_Angle DUT_DECIMAL_DEGREES 0.01", "UT_HVAC_Temperature DUT_CELSIUS 0.1",
                "UT_Piping_Temperature DUT_FAHRENHEIT 0.1", "UT_Slope DUT_SLOPE_DEGREES 0.01", "UT_Number DUT_GENERAL 0.01");
        }

        /// <summary>
        /// Only length and pipe size have formats here, so any other unit type has no settings in
        /// this document.
        /// </summary>
        static Document Imperial()
        {
            return Doc("imperial", "UT_Length DUT_FEET_FRACTIONAL_INCHES 1/192", "UT_PipeSize DUT_FRACTIONAL_INCHES 1/16");
        }

        [Fact]
        public void ConvertsBetweenInternalAndProjectUnits()
        {
            Document doc = Metric();
            // Each tuple holds a unit type, an internal value and the expected project value. For
            // example, 273.15 becomes 0 °C and 373.15 becomes 212 °F.
            var cases = new[]
            {
                Tuple.Create(UnitType.UT_Length, 1.0, 304.8),
                Tuple.Create(UnitType.UT_Area, 10.0, 0.9290304),
                Tuple.Create(UnitType.UT_Volume, 1.0, 0.028316846592),
                Tuple.Create(UnitType.UT_Angle, Math.PI, 180.0),
                Tuple.Create(UnitType.UT_HVAC_Temperature, 273.15, 0.0),
                Tuple.Create(UnitType.UT_Piping_Temperature, 373.15, 212.0),
                Tuple.Create(UnitType.UT_Slope, 1.0, 45.0),
            };
            foreach (var c in cases)
            {
                // The argument order differs between the two calls: CovertFromAPI takes the
                // document first, while CovertToAPI takes the value first. Both directions are
                // checked to 6 places.
                Assert.Equal(c.Item3, MyUnit.CovertFromAPI(doc, c.Item1, c.Item2), 6);
                Assert.Equal(c.Item2, MyUnit.CovertToAPI(c.Item3, doc, c.Item1), 6);
            }
            // This conversion works between two display units and needs no document.
            Assert.Equal(1000.0, MyUnit.CovertBetweenValues(1, DisplayUnitType.DUT_METERS, DisplayUnitType.DUT_MILLIMETERS), 6);
        }

        [Fact]
        public void RoundsToTheProjectAccuracy()
        {
            // An accuracy of 0.1 keeps one place, so 304.8 is unchanged.
            Assert.Equal(304.8, MyUnit.ConvertFromApiWithRounding(1.0, DisplayUnitType.DUT_MILLIMETERS, UnitType.UT_Length, Metric()));
            // A whole-number step rounds to its multiples: 1.1 ft = 335.28 mm becomes 335 at a step of 5.
            Assert.Equal(335.0, MyUnit.ConvertFromApiWithRounding(1.1, DisplayUnitType.DUT_MILLIMETERS, UnitType.UT_Length, Metric("5")));
            // A step that prints in exponent form (1E-05) still gives its number of places.
            Document meters = Doc("metric", "UT_Length DUT_METERS 0.00001");
            // 0.1 ft is 0.03048 m, which keeps the five places that the 0.00001 step gives.
            Assert.Equal(0.03048, MyUnit.ConvertFromApiWithRounding(0.1, DisplayUnitType.DUT_METERS, UnitType.UT_Length, meters));
            // Fractional displays keep 2 places; without a document the internal value is only rounded.
            Assert.Equal(1.23, MyUnit.ConvertFromApiWithRounding(1.23456, DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES, UnitType.UT_Length, Imperial()));
            Assert.Equal(1.23, MyUnit.ConvertFromApiWithRounding(1.23456, DisplayUnitType.DUT_MILLIMETERS, UnitType.UT_Length, null));
            // An area is converted in the project's area units: 10 sq ft = 0.93 m2.
            Assert.Equal(0.93, MyUnit.CovertFromApiWithRounding(10.0, DisplayUnitType.DUT_SQUARE_METERS, UnitType.UT_Area, Metric()));
        }

        [Fact]
        public void RoundsParametersByTheirDefinition()
        {
            // A length accuracy of "1" rounds the parameter's 335.28 mm down to 335.
            Element beam = Metric("1").GetElement(new ElementId(1));
            Assert.Equal(335.0, MyUnit.CovertFromApiWithRounding(beam.LookupParameter("Length")));
            // Plain numbers are not converted and keep 2 places.
            Assert.Equal(2.35, MyUnit.CovertFromApiWithRounding(beam.LookupParameter("Count")));
        }

        [Fact]
        public void WritesAndReadsFeetAndFractionalInches()
        {
            Document doc = Imperial();
            // 4 ft plus 3.5 in is about 4.2917 internal feet.
            double length = 4 + 3.5 / 12;
            Assert.Equal("4' - 3 1/2\"", MyUnit.CovertFromAPI_Fractional(doc, UnitType.UT_Length, length));
            Assert.Equal(length, MyUnit.ConvertFractionalStringToApi("4' - 3 1/2\""), 9);
            // Passing the project's own FormatOptions explicitly must give the same text as the
            // overload without them.
            Assert.Equal("4' - 3 1/2\"", MyUnit.CovertFromAPI_Fractional(doc, UnitType.UT_Length, length, doc.GetUnits().GetFormatOptions(UnitType.UT_Length)));
            // A pipe size of 1.5 in is written in inches only, with no feet part.
            Assert.Equal("1 1/2\"", MyUnit.CovertFromAPI_Fractional(doc, UnitType.UT_PipeSize, 1.5 / 12));
            // 0.1875 is 3/16, so the whole part 5 is followed by the fraction.
            Assert.Equal("5 3/16", MyUnit.MakeFraction(5.1875, 16));
        }

        [Fact]
        public void FractionalTextRules()
        {
            // Inches that round up to a whole foot carry into the feet.
            Assert.Equal("5' - 0\"", MyUnit.CovertFromAPI_Fractional(Imperial(), UnitType.UT_Length, 4.999));
            // 0.999 rounds to 16/16, which is written as the whole number 1.
            Assert.Equal("1", MyUnit.MakeFraction(0.999, 16));
            // A project that does not show fractions gives "" unless the conversion is forced.
            Assert.Equal("", MyUnit.CovertFromAPI_Fractional(Metric(), UnitType.UT_Length, 1.0));
            // Forcing the conversion gives the plain millimetre value, 1 ft = 304.8 mm.
            Assert.Equal("304.8", MyUnit.CovertFromAPI_Fractional(Metric(), UnitType.UT_Length, 1.0, true));
            Assert.True(MyUnit.IsFractionalValue("3/16\""));
            Assert.False(MyUnit.IsFractionalValue("12.5"));
            Assert.False(MyUnit.IsFractionalValue(null));
            // 3/16 in is returned in feet, so it is divided by 12.
            Assert.Equal(3.0 / 16 / 12, MyUnit.ConvertFractionalStringToApi("3/16\""), 9);
            Assert.Equal(20.0, MyUnit.ConvertFractionalStringToApi("20'"), 9);
            // A width read from a type name: feet-and-inch text, else 0.
            Assert.Equal(2.0, MyUnit.CovertToRevit("24\""), 9);
            Assert.Equal(0.0, MyUnit.CovertToRevit("Radiator"));
        }

        [Fact]
        public void NegativeLengthsArePrintedByTheirSizeWithTheSignInFront()
        {
            // Half a foot below zero is minus six inches, not -1' plus 6".
            Assert.Equal("-0' - 6\"", MyUnit.CovertFromAPI_Fractional(Imperial(), UnitType.UT_Length, -0.5));
            // A tiny negative value rounds to zero, and the sign is dropped.
            Assert.Equal("0' - 0\"", MyUnit.CovertFromAPI_Fractional(Imperial(), UnitType.UT_Length, -1e-9));
            // The sign goes in front of the whole part, and the fraction keeps the size of the
            // value.
            Assert.Equal("-0 1/4", MyUnit.MakeFraction(-0.25, 16));
        }

        [Fact]
        public void FormatsAndParsesTextAsTheProjectShowsIt()
        {
            Document doc = Metric();
            // The visible text carries the unit symbol.
            Assert.Equal("304.8 mm", MyUnit.ConvertFromApiToVisibleStringValue(1.0, doc, UnitType.UT_Length));
            Assert.Equal(1.0, MyUnit.ConvertToApiFromVisibleStringValue("304.8 mm", doc, UnitType.UT_Length), 9);
            // Text written in a unit other than the project's (m instead of mm) is still read.
            Assert.Equal(1.0, MyUnit.ConvertToApiFromVisibleStringValue("0.3048 m", doc, UnitType.UT_Length), 9);
            string text = MyUnit.ConvertFromApiToVisibleStringValue(1.5, Imperial(), UnitType.UT_Length);
            Assert.Equal("1' - 6\"", text);
            // The feet-and-inch text produced above parses back to the same 1.5 ft.
            Assert.Equal(1.5, MyUnit.ConvertToApiFromVisibleStringValue(text, Imperial(), UnitType.UT_Length), 9);
        }

        [Fact]
        public void TextThatCannotBeReadGivesZeroOrTheRawValue()
        {
            Document doc = Metric();
            // Text that is only whitespace reads as 0.
            Assert.Equal(0.0, MyUnit.ConvertToApiFromVisibleStringValue(" ", doc, UnitType.UT_Length));
            bool converted = true;
            // converted is set to true before each call, so a false afterwards can only come from
            // the call itself.
            Assert.Equal(0.0, MyUnit.ConvertToApiFromVisibleStringValue("abc", doc, UnitType.UT_Length, ref converted));
            Assert.False(converted);
            converted = true;
            // UT_Force has no format in the Metric document, so the call reports failure.
            MyUnit.ConvertToApiFromVisibleStringValue("5", doc, UnitType.UT_Force, ref converted);
            Assert.False(converted);
            // A unit type the project has no settings for is shown as the raw internal number.
            Assert.Equal(2.5.ToString(), MyUnit.ConvertFromApiToVisibleStringValue(2.5, doc, UnitType.UT_Force));
        }

        [Fact]
        public void ReadsLengthsAndUnitSettingsOfTheProject()
        {
            Document metric = Metric();
            // A bare number is read in the project's length units, so 304.8 mm is 1 ft.
            Assert.Equal(1.0, new MyUnit().ConvertToApiLengthGeneral(metric, "304.8"), 9);
            // Feet-and-inch text is accepted even in a metric project: 1'-6" is 1.5 ft.
            Assert.Equal(1.5, new MyUnit().ConvertToApiLengthGeneral(metric, "1'-6\""), 9);
            Assert.Equal(0.0, new MyUnit().ConvertToApiLengthGeneral(metric, "abc"));
            Assert.Equal("metric", MyUnit.GetUnitSystem(metric));
            Assert.Equal("imperial", MyUnit.GetUnitSystem(Imperial()));
            // The fractional feet display is mapped to decimal feet.
            Assert.Equal(DisplayUnitType.DUT_DECIMAL_FEET, MyUnit.GetDisplayUnitTypeWithoutFractions(Imperial(), UnitType.UT_Length));
            // Without settings for the unit type: decimal feet as the fallback, or the exception.
            Assert.Equal(DisplayUnitType.DUT_DECIMAL_FEET, MyUnit.GetDisplayUnitType(metric, UnitType.UT_Force));
            // Unlike GetDisplayUnitType, this call throws instead of falling back when the unit
            // type has no settings.
            Assert.ThrowsAny<Exception>(() => MyUnit.GetDispalyUnitRounding(UnitType.UT_Force, metric));
            // The 0.1 length accuracy corresponds to 1 decimal place.
            Assert.Equal(1, MyUnit.GetDispalyUnitRounding(UnitType.UT_Length, metric));
        }
    }
}
