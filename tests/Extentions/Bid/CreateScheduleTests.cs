/*
 * Runs CreateSchedule twice on one model. The first run picks wall 201, reads the suggested name
 * from the dialog and replaces it, then checks the single schedule's fields, totals, sort and
 * report message. The second run picks wall 202 with no dialog answer and expects the same
 * schedule to gain one more field instead of a new schedule being made.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class CreateScheduleTests
    {
        [Fact]
        public void TheScheduleIsCreatedWithFieldsSortAndTotalsAndFoundAgainForTheUpdate()
        {
            var host = AddinHost.Start("schedule.xml");
            host.QueuePicks(new[] { 201 });
            var messages = new List<string>();
            string defaultName = null;

            Result result;
            AddinHost.Run(host, "CreateSchedule", out result, form =>
            {
                var name = AddinHost.Find<TextBox>(form, "tbValue");
                defaultName = name.Text;
                // The name is entered with surrounding spaces, and the stored name is expected
                // trimmed to "Wall list".
                name.Text = " Wall list ";
                AddinHost.Find<Button>(form, "buttonOK").PerformClick();
            }, messages);

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal("Walls Schedule", defaultName);
            ViewSchedule schedule = new FilteredElementCollector(host.Document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Single();
            Assert.Equal("Wall list", schedule.Name);
            ScheduleDefinition definition = schedule.Definition;
            // Fields are expected in the order mark then computed area, with totals on the area
            // only and the single sort/group field on the mark.
            Assert.Equal(new[] { (int)BuiltInParameter.ALL_MODEL_MARK, (int)BuiltInParameter.HOST_AREA_COMPUTED },
                definition.GetFieldOrder().Select(id => definition.GetField(id).ParameterId.IntegerValue));
            Assert.True(definition.GetField(definition.GetFieldOrder()[1]).HasTotals);
            Assert.False(definition.GetField(definition.GetFieldOrder()[0]).HasTotals);
            Assert.Equal(definition.GetFieldOrder()[0], definition.GetSortGroupFields().Single().FieldId);
            // The one message is the caption key followed by the schedule name.
            Assert.Equal(new[] { "globalCaptionScheduleCreated Wall list" }, messages);

            // The second run finds the schedule by its information and adds the comments of the other wall.
            host.QueuePicks(new[] { 202 });
            messages.Clear();
            AddinHost.Run(host, "CreateSchedule", out result, null, messages);

            Assert.Equal(Result.Succeeded, result);
            // It is the same instance and still the only schedule, so the update edits it in
            // place.
            Assert.Same(schedule, new FilteredElementCollector(host.Document).OfClass(typeof(ViewSchedule)).Single());
            // The comments field is appended after the existing two, which keep their order.
            Assert.Equal(new[] { (int)BuiltInParameter.ALL_MODEL_MARK, (int)BuiltInParameter.HOST_AREA_COMPUTED, (int)BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS },
                definition.GetFieldOrder().Select(id => definition.GetField(id).ParameterId.IntegerValue));
            Assert.Equal(new[] { "globalCaptionScheduleUpdated Wall list" }, messages);
        }
    }
}
