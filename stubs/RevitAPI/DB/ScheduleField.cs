// Stand-in for Autodesk.Revit.DB.ScheduleField: a field (column) of a schedule and how it shows.
namespace Autodesk.Revit.DB
{
    public class ScheduleField
    {
        private readonly SchedulableField schedulableField;

        internal ScheduleField(ScheduleFieldId fieldId, SchedulableField schedulableField)
        {
            FieldId = fieldId;
            this.schedulableField = schedulableField;
        }

        public ScheduleFieldId FieldId { get; }

        public ElementId ParameterId
        {
            get { return schedulableField == null ? ElementId.InvalidElementId : schedulableField.ParameterId; }
        }

        // A calculated field (no schedulable field) is a formula.
        public ScheduleFieldType FieldType
        {
            get { return schedulableField == null ? ScheduleFieldType.Formula : schedulableField.FieldType; }
        }

        public bool IsCalculatedField
        {
            get { return schedulableField == null; }
        }

        public string ColumnHeading { get; set; }

        public double GridColumnWidth { get; set; }

        public double SheetColumnWidth { get; set; }

        public bool HasTotals { get; set; }

        public bool IsHidden { get; set; }

        public bool TotalByAssemblyType { get; set; }

        public ScheduleFieldId PercentageBy { get; set; }

        public ScheduleFieldId PercentageOf { get; set; }

        public ScheduleHeadingOrientation HeadingOrientation { get; set; }

        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }

        // Stand-in only: the definition that holds the field.
        internal ScheduleDefinition Definition { get; set; }

        // A count, or a parameter whose values are numbers (integers or doubles) on the schedule's elements.
        public bool CanTotal()
        {
            if (schedulableField == null)
                return false;
            if (schedulableField.FieldType == ScheduleFieldType.Count)
                return true;
            StorageType storageType = Definition == null ? StorageType.None : Definition.StorageTypeOf(ParameterId);
            return storageType == StorageType.Double || storageType == StorageType.Integer;
        }

        public SchedulableField GetSchedulableField()
        {
            return schedulableField;
        }
    }
}
