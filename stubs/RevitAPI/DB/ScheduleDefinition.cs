// Stand-in for Autodesk.Revit.DB.ScheduleDefinition: the fields, filters and sorting of a schedule.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ScheduleDefinition
    {
        private readonly List<ScheduleField> fields = new List<ScheduleField>();
        private readonly List<ScheduleFilter> filters = new List<ScheduleFilter>();
        private readonly List<ScheduleSortGroupField> sortGroupFields = new List<ScheduleSortGroupField>();
        private int nextFieldId;

        public ElementId CategoryId { get; internal set; } = ElementId.InvalidElementId;

        public ScheduleField AddField(SchedulableField schedulableField)
        {
            var field = new ScheduleField(new ScheduleFieldId(nextFieldId++), schedulableField);
            fields.Add(field);
            return field;
        }

        public void AddFilter(ScheduleFilter filter)
        {
            filters.Add(filter);
        }

        public void AddSortGroupField(ScheduleSortGroupField sortGroupField)
        {
            sortGroupFields.Add(sortGroupField);
        }

        public IList<ScheduleFieldId> GetFieldOrder()
        {
            return fields.Select(f => f.FieldId).ToList();
        }

        public ScheduleField GetField(ScheduleFieldId fieldId)
        {
            return fields.FirstOrDefault(f => f.FieldId == fieldId);
        }

        public IList<ScheduleFilter> GetFilters()
        {
            return filters.ToList();
        }

        public IList<ScheduleSortGroupField> GetSortGroupFields()
        {
            return sortGroupFields.ToList();
        }
    }
}
