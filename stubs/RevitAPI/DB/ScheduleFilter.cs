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

        // The value as the filter keeps it, in the invariant culture (an element id by its number).
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, int value)
            : this(fieldId, filterType, value.ToString(System.Globalization.CultureInfo.InvariantCulture)) { }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, double value)
            : this(fieldId, filterType, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)) { }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, ElementId value)
            : this(fieldId, filterType, value.IntegerValue.ToString(System.Globalization.CultureInfo.InvariantCulture)) { }

        public ScheduleFieldId FieldId { get; set; }

        public ScheduleFilterType FilterType { get; set; }

        public string Value { get; set; }
    }
}
