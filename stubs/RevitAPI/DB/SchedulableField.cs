// Stand-in for Autodesk.Revit.DB.SchedulableField: a field a schedule can show: a parameter, by id.
namespace Autodesk.Revit.DB
{
    public class SchedulableField
    {
        public SchedulableField(ScheduleFieldType fieldType, ElementId parameterId)
        {
            FieldType = fieldType;
            ParameterId = parameterId;
        }

        // A field of no parameter, such as the count of the elements.
        public SchedulableField(ScheduleFieldType fieldType) : this(fieldType, ElementId.InvalidElementId)
        {
        }

        public ScheduleFieldType FieldType { get; }

        public ElementId ParameterId { get; }

        public override bool Equals(object obj)
        {
            var other = obj as SchedulableField;
            return other != null && other.FieldType == FieldType && other.ParameterId == ParameterId;
        }

        public override int GetHashCode()
        {
            return ParameterId.IntegerValue;
        }

        public static bool operator ==(SchedulableField a, SchedulableField b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(SchedulableField a, SchedulableField b)
        {
            return !(a == b);
        }
    }
}
