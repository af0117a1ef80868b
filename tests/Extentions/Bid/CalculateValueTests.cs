/*
 * Checks the formula calculator three ways: the whole calculate-value command on picked walls,
 * JITCalculator's arithmetic and refusals, and the CalculateValue dialog's per-row results. The
 * dialog tests build the form directly from item names and one value list per item, with one entry
 * per row, so no host runs there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.CalculateValue;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so the WinForms forms of these tests
    /// never overlap.
    /// </summary>
    [Collection("WinForms")]
    public class CalculateValueTests
    {
        [Fact]
        public void TheFormulaOfTheDialogSetsTheChosenParameterOfEachPickedElement()
        {
            var host = AddinHost.Start("formula.xml");
            host.QueuePicks(new[] { 201, 202 });

            Result result;
            // The callback meets two forms in turn: first the parameter list, where Area is chosen
            // as the target, then the formula dialog; the return keeps the list form away from the
            // formula steps.
            AddinHost.Run(host, "CalculateValue", out result, form =>
            {
                var list = form as SelectParameterListForm;
                if (list != null)
                {
                    list.listBoxItems.SelectedItem = "Area";
                    list.buttonOK.PerformClick();
                    return;
                }
                // Parameter names may hold spaces, as Unconnected Height does; Round(0.4) adds 0,
                // so each area is the product alone.
                AddinHost.Find<TextBox>(form, "TextBoxParametersCalculateFormula").Text = "Length * Unconnected Height + Round(0.4)";
                AddinHost.Find<Button>(form, "buttonCalculateFormula").PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(30, host.Document.GetElement(new ElementId(201)).LookupParameter("Area").AsDouble(), 9);
            Assert.Equal(90, host.Document.GetElement(new ElementId(202)).LookupParameter("Area").AsDouble(), 9);
        }

        /// <summary>
        /// Worked cases: 4 ^ 2 = 16 binds before 3 * 16 = 48, giving 50; -(3) * 2 = -6, minus -1
        /// gives -5; Max(3, 4) / 8 = 0.5; Round(2.345, 2) is expected as 2.35 and 1.5e1 as 15.
        /// </summary>
        [Theory]
        [InlineData("2 + 3 * 4 ^ 2", 50.0)]
        [InlineData("-(1 + 2) * 2 - -1", -5.0)]
        [InlineData("Max(Abs(-3), Sqrt(16)) / 8", 0.5)]
        [InlineData("Round(2.345, 2) + 1.5e1", 17.35)]
        public void TheCalculatorKeepsPrecedenceSignsAndFunctions(string formula, double expected)
        {
            Assert.Equal(expected, (double)new JITCalculator().Calculate(formula), 9);
        }

        [Fact]
        public void TextsAreJoinedAndFaultyFormulasAreRefused()
        {
            var calculator = new JITCalculator();
            // A number joined to texts becomes text, so 2 ends up as the last character.
            Assert.Equal("W-2", calculator.Calculate("\"W\" + \"-\" + 2"));
            // An open bracket, an unknown name and a text multiplied by a number each end in a
            // FormatException.
            Assert.Throws<FormatException>(() => calculator.Calculate("2 * (3"));
            Assert.Throws<FormatException>(() => calculator.Calculate("Width * 2"));
            Assert.Throws<FormatException>(() => calculator.Calculate("\"a\" * 2"));
        }

        [Fact]
        public void TheDialogCalculatesOneResultPerRowAndPrefersTheLongestName()
        {
            var items = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("A", null), new KeyValuePair<string, object>("AB", null) };
            var values = new List<List<object>> { new List<object> { 1.0, "2" }, new List<object> { 10.0, DBNull.Value } };
            using (var form = new FenveRex.Extentions.CalculateValue.CalculateValue(items, values, StorageType.Double))
            {
                // AB is read as one name, not as A followed by B, so row 0 gives 10.0 + 1.0 =
                // 11.0; row 1, with A the text "2" and AB DBNull, is expected as 2.0.
                form.TextBoxParametersCalculateFormula.Text = "AB + A";
                form.Calculate();
                Assert.Equal(new List<object> { 11.0, 2.0 }, form.SelectedCalculatedValues);

                // An incomplete formula leaves no results at all, not a partial list.
                form.TextBoxParametersCalculateFormula.Text = "AB +";
                form.Calculate();
                Assert.Null(form.SelectedCalculatedValues);
            }
        }

        [Fact]
        public void AnItemWithoutANameAheadOfTheOthersLeavesTheirValuesInPlace()
        {
            var items = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(null, null), new KeyValuePair<string, object>("A", null) };
            var values = new List<List<object>> { new List<object> { 5.0 }, new List<object> { 2.0 } };
            using (var form = new FenveRex.Extentions.CalculateValue.CalculateValue(items, values, StorageType.Double))
            {
                // A resolves to the second value list, so the unnamed first item shifts nothing:
                // 2.0 * 10 = 20.0, not 5.0 * 10.
                form.TextBoxParametersCalculateFormula.Text = "A * 10";
                form.Calculate();
                Assert.Equal(new List<object> { 20.0 }, form.SelectedCalculatedValues);
            }
        }
    }
}
