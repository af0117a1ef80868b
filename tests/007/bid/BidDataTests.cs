using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.BIDGUI.Forms;
using FenveRex.Extentions.BIDGUI.UserControls;
using Xunit;

namespace Tests.Part007.Bid
{
    [Collection("WinForms")]
    public class BidDataTests
    {
        static string Mark(Host host, int id)
        {
            return host.Document.GetElement(new ElementId(id)).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
        }

        static DataGridViewRow Row(UcBidData bidData, int id)
        {
            return bidData.dataGridView.Rows.Cast<DataGridViewRow>()
                .Single(r => ((NordeMex.ElementExtentions.ElementInfoCS)r.Cells[NordeMex.GlobalConstants.GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value).Element.Id.IntegerValue == id);
        }

        // The user types a value into the Mark cell of an element's row.
        internal static void Edit(UcBidData bidData, int id, string column, string value)
        {
            DataGridViewCell cell = Row(bidData, id).Cells[column];
            bidData.dataGridView.CurrentCell = cell;
            bidData.dataGridView.BeginEdit(true);
            bidData.dataGridView.EditingControl.Text = value;
            bidData.dataGridView.EndEdit();
            Application.DoEvents();
        }

        internal static Result Run(Host host, string button, System.Action<UcBidData> user, bool ok = true)
        {
            return Tests.Part007.Browse.ElementsFilterTests.RunWithForm<FormBidData>(host, button, form =>
            {
                Application.DoEvents();
                user(form.bidData);
                if (ok) form.bidData.ButtonOK.PerformClick();
            });
        }

        [Fact]
        public void TheSelectedDoorsAreGroupedByLevelAndACellEditWritesTheMark()
        {
            var host = BidHost.Start("biddata.xml");
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(300), new ElementId(301), new ElementId(302) });
            string[] levels = null;
            int rows = 0;
            Result result = Run(host, "BidData", bidData =>
            {
                levels = bidData.treeView.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                rows = bidData.dataGridView.Rows.Count;
                Edit(bidData, 301, "Mark", "D22");
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(new[] { "Level 1", "Level 2" }, levels);
            Assert.Equal(3, rows);
            Assert.Equal("D22", Mark(host, 301));
            Assert.Equal("D1", Mark(host, 300));
        }
    }
}
