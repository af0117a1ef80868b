// Stand-in for Autodesk.Revit.DB.ViewSchedule: a schedule view, with its fields, filters and sorting.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewSchedule : View
    {
        public ViewSchedule()
        {
            Definition = new ScheduleDefinition { Schedule = this };
        }

        public ScheduleDefinition Definition { get; }

        // The model categories (those the host names) can be scheduled.
        public static bool IsValidCategoryForSchedule(ElementId categoryId)
        {
            return categoryId != null && categoryId.IntegerValue < 0 && System.Enum.IsDefined(typeof(BuiltInCategory), categoryId.IntegerValue);
        }

        // "<category> Schedule", numbered when a view has that name.
        public static string GetDefaultNameForSchedule(Document document, ElementId categoryId)
        {
            Category category = document.Settings.Categories.Find(categoryId.IntegerValue);
            string name = (category == null ? "Multi-Category" : category.Name) + " Schedule";
            string result = name;
            for (int i = 2; document.Elements.OfType<View>().Any(v => v.Name == result); i++)
                result = name + " " + i;
            return result;
        }

        // The area scheme is for area schedules; the stand-in keeps none.
        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId, ElementId areaSchemeId)
        {
            return CreateSchedule(document, categoryId);
        }

        // A view's name is unique in its document.
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && Document.Elements.OfType<View>().Any(v => v != this && v.Name == value))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use.");
                base.Name = value;
            }
        }

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            document.EnsureModifiable();
            var schedule = new ViewSchedule { ViewType = ViewType.Schedule, Name = "Schedule" };
            schedule.Definition.CategoryId = categoryId;
            return document.AddElement(schedule);
        }
    }
}
