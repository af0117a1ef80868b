/*
 * Runs the AnalyseQuantities command in an add-in host and reads the rows of the quantity grid it
 * shows. One test passes elements 300, 301 and 302 to the host; the other passes none, so a
 * category picker opens first and Doors is ticked. Each row joins level, count and mark with |,
 * and a level whose marks differ shows globalCaptionVaries. The class isolates shared state for
 * each test and restores it on Dispose, and the WinForms collection stops these tests running in
 * parallel with others in it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using FenveRex.Extentions.BID.AnalyzeQuantities;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class AnalyseQuantitiesTests : System.IDisposable
    {
        /// <summary>
        /// Runs for each test instance; the value Isolate returns is handed back to Restore in
        /// Dispose.
        /// </summary>
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        [Fact]
        public void TheSelectedElementsAreGroupedByLevelWithTheirCountAndCommonMark()
        {
            var host = AddinHost.Start("browsers.xml", 300, 301, 302);
            List<string> rows = null;
            // The callback receives every form the command opens. The quantity form's grid is
            // read, then Cancel closes it; other forms are ignored.
            Run(host, "AnalyseQuantities", out Result result, f =>
            {
                if (!(f is FormAnalyseQuantities1 form)) return;
                rows = Rows(form.elementBrowser.bidBrowser.DataGridView);
                Find<Button>(form, "buttonCancel").PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            // Level 1 holds D1 and D2 (their marks vary), Level 2 the other D2.
            Assert.Equal(new[] { "Level 1|2|globalCaptionVaries", "Level 2|1|D2" }, rows.OrderBy(r => r));
        }

        [Fact]
        public void WithNothingSelectedTheCategoriesPickedAreAnalysed()
        {
            var host = AddinHost.Start("browsers.xml");
            List<string> rows = null;
            Run(host, "AnalyseQuantities", out _, f =>
            {
                if (f is FenveRex.Extentions.Common.Forms.FormShowData picker)
                {
                    // Only the Doors row of the picker is ticked before OK, so only doors are
                    // analysed.
                    picker.dataGrid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Category"].Value == "Doors").Cells["Selection"].Value = true;
                    picker.buttonOK.PerformClick();
                }
                else if (f is FormAnalyseQuantities1 form)
                {
                    rows = Rows(form.elementBrowser.bidBrowser.DataGridView);
                    Find<Button>(form, "buttonCancel").PerformClick();
                }
            });

            Assert.Equal(new[] { "Level 1|2|globalCaptionVaries", "Level 2|1|D2" }, rows.OrderBy(r => r));
        }
    }
}
