using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.MEP.Common.Peristance;
using Tests.Extentions.Common;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Extentions.Cut
{
    [Collection("WinForms")]
    public class SmartHangersTests
    {
        [Fact]
        public void TheSelectedHangerIsAttachedToTheFloorAboveWithItsDistanceToTheDeck()
        {
            var host = AddinHost.Start("hangers.xml", 5001);
            var messages = new List<string>();

            // The categories to attach to: the user ticks Floors and confirms.
            AddinHost.Run(host, "SmartHangersDeck", out Result result, AddinHost.Answer<FormShowData>(form =>
            {
                var grid = form.dataGrid;
                foreach (DataGridViewRow row in grid.Rows)
                    if (((DataRowView)row.DataBoundItem).Row[2].ToString() == "Floors")
                        ((DataRowView)row.DataBoundItem).Row[1] = true;
                form.buttonOK.PerformClick();
            }), messages, "OK");

            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            Element hanger = host.Document.GetElement(new ElementId(5001));
            // The underside of the slab (11 ft) above the pipe's axis (8 ft).
            Assert.Equal(3.0, hanger.LookupParameter("Distance to Deck").AsDouble(), 6);
            Assert.Equal(0.0, hanger.LookupParameter("Deck Slope").AsDouble(), 6);
            InsertedElementInfo info = InsertedElementInfo.GetPersistedOrNew((FamilyInstance)hanger, "-1");
            Assert.Equal(host.Document.GetElement(new ElementId(4001)).UniqueId, info.AttachedTo.UID);
        }

        // The hanger, or its pipe (whose hangers are found by their geometry round it), then the wall.
        [Theory]
        [InlineData(5001)]
        [InlineData(3001)]
        public void TheHangerPickedWithAWallGetsItsDistanceToTheWall(int picked)
        {
            var host = AddinHost.Start("hangers.xml");
            host.QueuePicks(new[] { picked });
            host.QueuePick(1001, new XYZ(10, 3.67, 8));
            var messages = new List<string>();

            AddinHost.Run(host, "SmartHangersPick", out Result result, null, messages, "OK");

            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            // From the pipe's axis (y = 0) to the wall's near face (y = 4 - 0.328).
            Assert.Equal(4 - 0.328083990, host.Document.GetElement(new ElementId(5001)).LookupParameter("Distance to Wall").AsDouble(), 6);
        }

        [Fact]
        public void TheSelectedHangerGetsItsDistanceToThePickedWall()
        {
            // The batch takes the selection (the hanger; its pipe is found from it); the wall is picked, even where one
            // is selected: Esc on the pick writes nothing.
            var host = AddinHost.Start("hangers.xml", 5001, 1001);
            var messages = new List<string>();
            AddinHost.Run(host, "SmartHangersBatch", out Result result, null, messages, "OK");
            Assert.Equal(0.0, host.Document.GetElement(new ElementId(5001)).LookupParameter("Distance to Wall").AsDouble());

            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(5001), new ElementId(1001) });
            host.QueuePick(1001, new XYZ(10, 3.67, 8));
            AddinHost.Run(host, "SmartHangersBatch", out result, null, messages, "OK");

            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            Assert.Equal(4 - 0.328083990, host.Document.GetElement(new ElementId(5001)).LookupParameter("Distance to Wall").AsDouble(), 6);
        }
    }
}
