using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Forms;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class FormulaCalculatorTests
    {

        // Selects the cells of the column in every row and clicks the context menu item of the grid, the menu opened
        // on the grid as a right click opens it (Mono's WinForms sets the menu's source control only on that path).
        static void ClickMenu(DataGridView grid, string column, string item)
        {
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows)
                row.Cells[column].Selected = true;
            typeof(ContextMenuStrip).GetMethod("SetSourceControl", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid.ContextMenuStrip, new object[] { grid });
            grid.ContextMenuStrip.Show(grid, new System.Drawing.Point(5, 5));
            grid.ContextMenuStrip.Items[item].PerformClick();
        }

        [Fact]
        public void NormativesSetOnThePickedWallsAreCalculatedIntoTheirArea()
        {
            var host = AddinHost.Start("formula.xml");
            host.QueuePicks(new[] { 201, 202 });

            Result result;
            object[] shown = null;
            AddinHost.Run(host, "FormulaCalculator", out result, form =>
            {
                var grid = ((FormShowData)form).dataGrid;
                if (form.Text == "miFormulaCalculatorSetNormatives")
                {
                    ((FormShowData)form).buttonOK.PerformClick();
                    return;
                }
                ClickMenu(grid, "Area", "miFormulaCalculatorSetNormatives");
                ClickMenu(grid, "Area", "miFormulaCalculatorCalculate");
                shown = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["Area"].Value).ToArray();
                ((FormShowData)form).buttonOK.PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            // The grid shows the calculated areas.
            Assert.Equal(new[] { 6.096, 12.192 }, shown.Select(v => Math.Round((double)v, 6)));
            Element wall = host.Document.GetElement(new ElementId(202));
            // 20 ft = 6.096 m, times the factor 2.
            Assert.Equal(12.192, wall.LookupParameter("Area").AsDouble(), 6);
            Assert.Contains("<Formula>Length * Factor</Formula>", wall.LookupParameter("Area Formula").AsString());
            Assert.Equal(6.096, host.Document.GetElement(new ElementId(201)).LookupParameter("Area").AsDouble(), 6);
        }
    }
}
