// Stand-in for Autodesk.Revit.DB.ScheduleFilter: a filter of a schedule on one of its fields.
namespace Autodesk.Revit.DB
{
    public class ScheduleFilter
    {
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, string value)
        {
            FieldId = fieldId;
            FilterType = filterType;
            Value = value;
        }

        public ScheduleFieldId FieldId { get; set; }

        public ScheduleFilterType FilterType { get; set; }

        public string Value { get; set; }
    }
}
