/*
 * Runs the ChartFormulas command on chartfamily.xml and works its ImageValueReader form. It
 * calibrates a log-log chart by picking the axis ends, picks two curve points and one point for
 * each family type, and then calculates. Finally it checks the a and b values, the formulas and
 * the stored chart settings the command wrote into the family. Pick sets what the next click on
 * the image stands for and then sends that click.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.RoomData.Forms.ChartParser;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Marks
{
    [Collection("WinForms")]
    public class ChartFormulasTests
    {
        // The chart's axes: x from 10 (pixel 0) to 1000 (pixel 100), y from 1 (pixel 100) to 100 (pixel 0), both logarithmic.
        static void Pick(ImageValueReader form, ImageValueReader.Coordinates what, int x, int y)
        {
            // The selected Coordinates value decides which value the following PickAt sets.
            form.comboBoxPick.SelectedItem = what;
            form.PickAt(new System.Drawing.Point(x, y));
        }

        [Fact]
        public void PickedChartPointsGiveEveryTypeItsABAndPressureDropFormulas()
        {
            var host = AddinHost.Start("chartfamily.xml");
            string untyped = null;
            Run(host, "ChartFormulas", out Result result, Answer<ImageValueReader>(form =>
            {
                // This pick comes before any axis value is typed. The message it leaves in
                // labelResult is kept for the first assertion.
                Pick(form, ImageValueReader.Coordinates.ValueP0, 0, 100);
                untyped = form.labelResult.Text;
                form.textBoxXStart.Text = "10";
                form.textBoxXEnd.Text = "1000";
                form.textBoxYStart.Text = "1";
                form.textBoxYEnd.Text = "100";
                // XStart is at pixel x 0 and XEnd at pixel x 100. On y, pixel 100 stands for 1 and
                // pixel 0 for 100.
                Pick(form, ImageValueReader.Coordinates.XStart, 0, 100);
                Pick(form, ImageValueReader.Coordinates.XEnd, 100, 100);
                Pick(form, ImageValueReader.Coordinates.YStart, 0, 100);
                Pick(form, ImageValueReader.Coordinates.YEnd, 0, 0);
                form.listBoxTypes.SelectedIndex = 0;
                Pick(form, ImageValueReader.Coordinates.ValueP0, 0, 100);
                // P0 (0, 100) reads as (10, 1) and P1 (50, 50) as (100, 10). In logs the slope is
                // (1 - 0) / (2 - 1) = 1, which is a.
                Pick(form, ImageValueReader.Coordinates.ValueP1, 50, 50);
                // Type 0 at (50, 75) reads as log x 2 and log y 0.5, so b = 0.5 - 1 * 2 = -1.5.
                // Type 1 at (50, 50) gives b = 1 - 2 = -1.
                Pick(form, ImageValueReader.Coordinates.TypePoint, 50, 75);
                form.listBoxTypes.SelectedIndex = 1;
                Pick(form, ImageValueReader.Coordinates.TypePoint, 50, 50);
                form.buttonCalculate.PerformClick();
            }));

            Assert.Equal("Type the values at the axes' ends first.", untyped);
            Assert.Equal(Result.Succeeded, result);
            FamilyManager manager = host.Document.FamilyManager;
            FamilyType[] types = manager.Types.Cast<FamilyType>().ToArray();
            // a is the slope shared by both types, and b is each type's offset from the trace
            // above.
            Assert.Equal(new[] { 1.0, 1.0 }, types.Select(t => Math.Round(t.AsDouble(manager.get_Parameter("a")).Value, 6)));
            Assert.Equal(new[] { -1.5, -1.0 }, types.Select(t => Math.Round(t.AsDouble(manager.get_Parameter("b")).Value, 6)));
            // b rises with the width: b = -5.3219 + 1.6610 * log(width in mm).
            Assert.StartsWith("-5.3219", manager.get_Parameter("b_formula").Formula);
            Assert.Contains(" + 1.6609", manager.get_Parameter("b_formula").Formula);
            // The width is divided by a Length Help of 1 mm, the unit of the fit.
            Assert.Equal(1 / 304.8, types[0].AsDouble(manager.get_Parameter("Length Help")).Value, 9);
            Assert.Equal("10 ^ (a * log(Air Flow / Flow Help) + b_formula) * Pressure Help", manager.get_Parameter("Air Pressure Drop").Formula);
            // Each type keeps the axis calibration as XML in ChartReader_XML, starting with the
            // XStart value typed above.
            Assert.Contains("<XStart>10</XStart>", types[0].AsString(manager.get_Parameter("ChartReader_XML")));
        }
    }
}
