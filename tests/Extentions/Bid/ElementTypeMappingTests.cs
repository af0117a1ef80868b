/*
 * Checks that a type mapping chosen in the mapping form is stored in the model. The first run maps
 * door D1 to a window type and confirms. The model is then saved and reopened, and the second run
 * reads the form's data table to find D1 mapped and D2 unmapped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using FenveRex.Extentions.MappingUtilities.Forms;
using FenveRex.Extentions.MappingUtilities.Persistance;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class ElementTypeMappingTests : System.IDisposable
    {
        /// <summary>
        /// Isolate's return value is kept so that Dispose can hand it to Restore. xUnit creates a
        /// new instance for each test and disposes it afterwards, so every test is bracketed by the
        /// pair.
        /// </summary>
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        static DataGridViewRow RowOf(DataGridView grid, string mark)
        {
            // New-row placeholders are skipped; Single throws if no row, or more than one row,
            // carries the mark.
            return grid.Rows.Cast<DataGridViewRow>().Single(r => !r.IsNewRow && (string)r.Cells["Mark"].Value == mark);
        }

        [Fact]
        public void TheMappingIsStoredInTheModelAndShownAgain()
        {
            var host = AddinHost.Start("browsers.xml", 300, 301);
            Run(host, "ElementTypeMapping", out Result result, f =>
            {
                // The answer is called for each form shown, and only the mapping form is acted on.
                if (!(f is MODIFY2_Mapping form)) return;
                DataGridView grid = form.elementBrowser.bidBrowser.DataGridView;
                var cell = (DataGridViewComboBoxCell)RowOf(grid, "D1").Cells["MappedType"];
                // The cell's value must be an item from its own data source, here the entry whose
                // Type is "1200 x 1500".
                cell.Value = ((List<MappingElementInfo>)cell.DataSource).Single(m => m.Type == "1200 x 1500");
                form.buttonOK.PerformClick();
            });
            Assert.Equal(Result.Succeeded, result);

            // The model saved and opened again: the second run, on both elements, finds the stored mapping.
            string saved = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "browsers-mapped.xml");
            host.Document.SaveAs(saved);
            host = AddinHost.Start(saved, 300, 301);
            object d1 = null, d2 = null;
            Run(host, "ElementTypeMapping", out _, f =>
            {
                if (!(f is MODIFY2_Mapping form)) return;
                var rows = form.elementBrowser._dataTable.Rows.Cast<System.Data.DataRow>();
                d1 = rows.Single(r => (string)r["Mark"] == "D1")["MappedType"];
                d2 = rows.Single(r => (string)r["Mark"] == "D2")["MappedType"];
            });
            Assert.Equal("Fixed Window", Assert.IsType<MappingElementInfo>(d1).Family);
            Assert.True(d2 == null || d2 is System.DBNull);
        }
    }
}
