using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Forms;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Browser.ContextMenuTests;

namespace Tests.Extentions.Browser
{
    /// <summary>
    /// The element browser's sort (grid menu), on gridmenu.xml: doors D1 (300), D2 (301), D3 (302) whose Comments are
    /// north, south, north.
    /// </summary>
    [Collection("WinForms")]
    public class SortTests : System.IDisposable
    {
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        // The sort dialog offers the grid's columns with the selected cells' column chosen; OK sorts the rows by it.
        [Fact]
        public void SortOrdersTheRowsByTheSelectedCellsColumn()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            string[] rows = null;
            RunWith(host, form =>
            {
                form.elementBrowser.AddToSelectedParameters("Comments");
                form.elementBrowser.RefreshDataHEAVY();
                Click(form, "Comments", new[] { "D2" }, "menuItemSort");
                rows = form.elementBrowser.bidBrowser.DataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells["Mark"].Value).ToArray();
            }, AddinHost.Answer<FormConfgirueFilter>(f => AddinHost.Find<Button>(f, "buttonOK").PerformClick()));
            Assert.Equal(new[] { "D1", "D3", "D2" }, rows);
        }
    }
}
