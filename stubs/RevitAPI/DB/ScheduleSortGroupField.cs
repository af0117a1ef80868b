// Stand-in for Autodesk.Revit.DB.ScheduleSortGroupField: a field a schedule sorts or groups by.
namespace Autodesk.Revit.DB
{
    public class ScheduleSortGroupField
    {
        public ScheduleSortGroupField(ScheduleFieldId fieldId)
        {
            FieldId = fieldId;
        }

        public ScheduleFieldId FieldId { get; set; }

        public bool ShowHeader { get; set; }
    }
}
