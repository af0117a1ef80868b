/*
 * Exercises the DrawTable command, which turns picked elements into a table of text notes and
 * detail lines grouped together in a view. The tests queue element picks, answer the name dialog,
 * then read back the notes, the line geometry and the group from the model. They cover a first
 * drawing, a redraw with the update box ticked after the table was moved and the model reopened, a
 * run with nothing picked, and rows split into parts placed side by side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class DrawTableTests
    {
        [Fact]
        public void TheGridOfThePickedDoorsIsDrawnAsLinesAndTextsGroupedInTheView()
        {
            var host = AddinHost.Start("table.xml");
            host.QueuePicks(new[] { 300, 301 });
            var messages = new List<string>();

            Result result;
            AddinHost.Run(host, "DrawTable", out result, form =>
            {
                AddinHost.Find<TextBox>(form, "textBoxName").Text = "Doors";
                AddinHost.Find<Button>(form, "buttonOK").PerformClick();
            }, messages);

            Assert.Equal(Result.Succeeded, result);
            Document document = host.Document;
            // Both sides of the text check are sorted, so the order in which the collector returns
            // notes is not relied on.
            List<TextNote> notes = new FilteredElementCollector(document).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
            // Header (Id, Name, Mark) and two rows of three cells.
            Assert.Equal(new[] { "D1", "D2", "Double Door", "Id", "Mark", "Name", "Single Door", "300", "301" }.OrderBy(t => t),
                notes.Select(n => n.Text).OrderBy(t => t));
            Assert.All(notes, n => Assert.Equal(10, n.OwnerViewId.IntegerValue));
            // Four horizontal lines (3 rows) stepped down from the top one by the row height, and four vertical lines
            // (3 columns) stepped right from the left one by the column width: the grid that the lines close.
            List<Curve> lines = new FilteredElementCollector(document).OfClass(typeof(DetailCurve)).Cast<DetailCurve>().Select(c => c.GeometryCurve).ToList();
            Assert.Equal(8, lines.Count);
            // Horizontal lines span the full width, and vertical lines run from top to bottom with
            // their start above their end. So the largest X span is the table width and the
            // largest downward Y span is its height.
            double width = lines.Max(c => c.GetEndPoint(1).X - c.GetEndPoint(0).X), height = lines.Max(c => c.GetEndPoint(0).Y - c.GetEndPoint(1).Y);
            // With three rows the horizontal lines sit at 0, -h/3, -2h/3 and -h; for h = 3 that is
            // 0, -1, -2, -3. Rounding to six places absorbs floating error in the stepped
            // coordinates. The top line at Y 0 and the left line at X 0 put the table's top left
            // corner at the origin.
            Assert.Equal(new[] { 0, -height / 3, -height * 2 / 3, -height }.Select(y => Math.Round(y, 6)),
                lines.Where(c => c.GetEndPoint(0).Y == c.GetEndPoint(1).Y).Select(c => Math.Round(c.GetEndPoint(0).Y, 6)).OrderByDescending(y => y));
            Assert.Equal(new[] { 0, width / 3, width * 2 / 3, width }.Select(x => Math.Round(x, 6)),
                lines.Where(c => c.GetEndPoint(0).X == c.GetEndPoint(1).X).Select(c => Math.Round(c.GetEndPoint(0).X, 6)).OrderBy(x => x));
            // All notes and lines end up in one group named after the table, and the active view
            // is expected to carry the same name.
            Group group = new FilteredElementCollector(document).OfClass(typeof(Group)).Cast<Group>().Single();
            Assert.Equal("Doors", group.Name);
            Assert.Equal("Doors", document.ActiveView.Name);
            Assert.Single(messages);
        }

        [Fact]
        public void TheUpdateTickReplacesTheTableOfTheSavedModelWhereItStood()
        {
            var host = AddinHost.Start("table.xml");
            Action<Form> answer = form =>
            {
                AddinHost.Find<TextBox>(form, "textBoxName").Text = "Doors";
                AddinHost.Find<Button>(form, "buttonOK").PerformClick();
            };
            host.QueuePicks(new[] { 300, 301 });
            AddinHost.Run(host, "DrawTable", out Result result, answer);
            // The user moves the table; the model is saved and opened again.
            Group old = new FilteredElementCollector(host.Document).OfClass(typeof(Group)).Cast<Group>().Single();
            var move = new Transaction(host.Document, "Move");
            move.Start();
            ElementTransformUtils.MoveElement(host.Document, old.Id, new XYZ(10, 5, 0));
            move.Commit();
            // The point is read after the move, so it is the position the redrawn table must take.
            XYZ place = ((LocationPoint)old.Location).Point;
            string saved = Path.Combine(Path.GetTempPath(), "table-drawn.xml");
            host.Document.SaveAs(saved);
            host = AddinHost.Start(saved);
            File.Delete(saved);
            host.QueuePicks(new[] { 300, 301 });
            var messages = new List<string>();

            AddinHost.Run(host, "DrawTable", out result, form =>
            {
                AddinHost.Find<CheckBox>(form, "checkBoxUpdate").Checked = true;
                answer(form);
            }, messages);

            Assert.Single(messages);
            Document document = host.Document;
            Group group = new FilteredElementCollector(document).OfClass(typeof(Group)).Cast<Group>().Single();
            // A new group id at the old group's position shows that the table is replaced, not
            // moved or edited.
            Assert.NotEqual(old.Id, group.Id);
            Assert.True(((LocationPoint)group.Location).Point.IsAlmostEqualTo(place));
            // There are still nine notes and eight lines, so the old table's elements did not
            // survive beside the new ones.
            Assert.Equal(9, new FilteredElementCollector(document).OfClass(typeof(TextNote)).ToElements().Count);
            List<Curve> lines = new FilteredElementCollector(document).OfClass(typeof(DetailCurve)).Cast<DetailCurve>().Select(c => c.GeometryCurve).ToList();
            Assert.Equal(8, lines.Count);
            // The table's top left corner moved with it.
            Assert.Equal(10, lines.Min(c => c.GetEndPoint(0).X), 6);
            // The first drawing had its top left corner at (0, 0), so after the (10, 5, 0) move
            // the smallest X is 10 and the largest Y is 5.
            Assert.Equal(5, lines.Max(c => c.GetEndPoint(0).Y), 6);
        }

        [Fact]
        public void NothingPickedDrawsNothingAndIsCancelled()
        {
            var host = AddinHost.Start("table.xml");
            var messages = new List<string>();
            bool asked = false;

            Result result;
            // No picks are queued, so the run ends Cancelled without the dialog ever being shown
            // and without a message.
            AddinHost.Run(host, "DrawTable", out result, form => asked = true, messages);

            Assert.Equal(Result.Cancelled, result);
            Assert.False(asked);
            Assert.Empty(messages);
        }

        [Fact]
        public void RowsBeyondThePartSizeGoToAnotherPartBesideItWithTheHeaderRepeated()
        {
            var host = AddinHost.Start("table.xml");
            host.QueuePicks(new[] { 300, 301 });

            Result result;
            AddinHost.Run(host, "DrawTable", out result, form =>
            {
                // With one row per part, the two door rows fall into two parts, each with its own
                // header row, hence two "Id" notes.
                AddinHost.Find<NumericUpDown>(form, "numericUpDownRowsPerTable").Value = 1;
                AddinHost.Find<Button>(form, "buttonOK").PerformClick();
            });

            List<TextNote> notes = new FilteredElementCollector(host.Document).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
            Assert.Equal(2, notes.Count(n => n.Text == "Id"));
            TextNote first = notes.Single(n => n.Text == "300"), second = notes.Single(n => n.Text == "301");
            // The second part stands to the right of the first, with its data row at the same
            // height.
            Assert.True(second.Coord.X > first.Coord.X);
            Assert.Equal(first.Coord.Y, second.Coord.Y, 9);
        }
    }
}
