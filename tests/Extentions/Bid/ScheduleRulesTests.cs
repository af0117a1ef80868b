/*
 * Calls ScheduleManager.AddFields2 directly on a new walls schedule. The call runs inside a
 * transaction that is rolled back, so the model is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Migrate2013.Schedules;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    public class ScheduleRulesTests
    {
        [Fact]
        public void AFieldPairedWithAnElementFiltersItsValueOutAndACountFieldMakesTheScheduleNotItemized()
        {
            var host = AddinHost.Start("schedule.xml");
            Document document = host.Document;
            Element wall = document.GetElement(new ElementId(201));
            using (var transaction = new Transaction(document, "test"))
            {
                transaction.Start();
                ViewSchedule schedule = ViewSchedule.CreateSchedule(document, new ElementId(BuiltInCategory.OST_Walls));
                var mark = new ElementId(BuiltInParameter.ALL_MODEL_MARK);
                var pairs = new List<ElementAndParameter> { new ElementAndParameter(wall, mark) };

                // The mark is paired with wall 201, and the asserts show that the second id
                // becomes a Count field.
                List<ScheduleFieldId> ids = new ScheduleManager().AddFields2(schedule, document, new List<ElementId> { mark, new ElementId(-181818) }, pairs);

                Assert.Equal(2, ids.Count);
                ScheduleFilter filter = schedule.Definition.GetFilters().Single();
                Assert.Equal(ids[0], filter.FieldId);
                Assert.Equal(ScheduleFilterType.NotEqual, filter.FilterType);
                // The pairing yields a NotEqual filter on the mark field with the wall's own mark
                // value, W1. The Count field turns itemizing off.
                Assert.Equal("W1", filter.Value);
                Assert.Equal(ScheduleFieldType.Count, schedule.Definition.GetField(ids[1]).FieldType);
                Assert.False(schedule.Definition.IsItemized);
                transaction.RollBack();
            }
        }
    }
}
