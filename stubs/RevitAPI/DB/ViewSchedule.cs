// Stand-in for Autodesk.Revit.DB.ViewSchedule: a schedule view, with its fields, filters and sorting.
namespace Autodesk.Revit.DB
{
    public class ViewSchedule : View
    {
        public ScheduleDefinition Definition { get; } = new ScheduleDefinition();

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            document.EnsureModifiable();
            var schedule = new ViewSchedule { ViewType = ViewType.Schedule, Name = "Schedule" };
            schedule.Definition.CategoryId = categoryId;
            return document.AddElement(schedule);
        }
    }
}
