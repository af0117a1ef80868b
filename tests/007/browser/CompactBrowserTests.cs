using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.Controls;
using Tests.Part007.Common;
using Xunit;
using static Tests.Part007.Browser.S7Host;
using static Tests.Part007.Common.AddinHost;

namespace Tests.Part007.Browser
{
    /// <summary>
    /// The compact browser's element manager from its button (CompactBrowser), on b1view.xml: walls W1 (201), W2 (202),
    /// W3 (203), door D1 (300) in W1, a 3D view (2) active.
    /// </summary>
    [Collection("WinForms")]
    public class CompactBrowserTests : System.IDisposable
    {
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        // Selects the rows of the marks (Mono's grid tells of a row's selection), then clicks the menu item (if any).
        static void Click(FormModifyElementsGroupingByParametersCompact form, string item, params string[] marks)
        {
            DataGridView grid = form.elementBrowser.BidBrowser.DataGridView;
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && marks.Contains((string)r.Cells["Mark"].Value)))
                row.Selected = true;
            if (item != null) form.elementBrowser.BidBrowser.GridContextMenu.Items[item].PerformClick();
        }

        static string RunWith(Host host, System.Action<FormModifyElementsGroupingByParametersCompact> user)
        {
            string printed = Run(host, "CompactBrowser", out Result result, Answer(user));
            Assert.Equal(Result.Succeeded, result);
            return printed;
        }

        static int[] Hidden(Host host)
        {
            Document doc = host.UIApplication.ActiveUIDocument.Document;
            return doc.Elements.Where(e => e.IsHidden(doc.ActiveView)).Select(e => e.Id.IntegerValue).ToArray();
        }

        static int[] Selected(Host host)
        {
            return host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(i => i.IntegerValue).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void SelectingRowsSelectsTheirElementsInTheModel()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            RunWith(host, form => Click(form, null, "W2", "D1"));
            Assert.Equal(new[] { 202, 300 }, Selected(host));
        }

        [Fact]
        public void IsolateHidesTheOtherElementsAndUnhideShowsThemAgain()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            int[] isolated = null, unhidden = null;
            RunWith(host, form =>
            {
                Click(form, "miIsolateSelectedElementsInActiveView", "D1");
                isolated = Hidden(host);
                Click(form, "miUnhideHiddenElements", "D1");
                unhidden = Hidden(host);
            });
            Assert.Equal(new[] { 201, 202, 203 }, isolated);
            Assert.Empty(unhidden);
        }

        [Fact]
        public void ShowElementShowsTheSelectedRowsElementsInTheHost()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            Assert.Contains("[host] show elements: 300", RunWith(host, form => Click(form, "miShowElementById", "D1")));
        }
    
    }
}
