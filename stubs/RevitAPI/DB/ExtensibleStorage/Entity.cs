// Stand-in for Autodesk.Revit.DB.ExtensibleStorage.Entity: the values of one schema's fields, as
// an element stores them (Element.SetEntity keeps a copy; Element.GetEntity gives one back).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema ?? throw new ArgumentNullException(nameof(schema));
        }

        public Schema Schema { get; }

        public Guid SchemaGUID => Schema != null ? Schema.GUID : Guid.Empty;

        public bool IsValid()
        {
            return Schema != null;
        }

        // As in Revit, a field with a unit type (floating-point fields) is set only with a unit.
        public void Set<FieldType>(string fieldName, FieldType value)
        {
            Field field = GetCheckedField(fieldName, typeof(FieldType));
            if (field.UnitType != UnitType.UT_Undefined)
                throw new ArgumentException("The field " + fieldName + " has units: set it with a display unit.", nameof(fieldName));
            values[field.FieldName] = value;
        }

        // A value with a unit (lengths and the like): kept as given, in internal units.
        public void Set<FieldType>(string fieldName, FieldType value, DisplayUnitType unitType)
        {
            Field field = GetCheckedField(fieldName, typeof(FieldType));
            values[field.FieldName] = value;
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            Field field = GetCheckedField(fieldName, typeof(FieldType));
            object value;
            if (values.TryGetValue(field.FieldName, out value))
                return (FieldType)value;
            if (typeof(FieldType) == typeof(string))
                return (FieldType)(object)string.Empty;
            return default(FieldType);
        }

        public void Set<FieldType>(Field field, FieldType value)
        {
            Set(field.FieldName, value);
        }

        public FieldType Get<FieldType>(Field field)
        {
            return Get<FieldType>(field.FieldName);
        }

        // Stand-in only: the values by field name (the model file writes and reads them).
        internal Dictionary<string, object> Values { get { return values; } }

        internal Entity Copy()
        {
            var copy = Schema == null ? new Entity() : new Entity(Schema);
            foreach (var pair in values)
                copy.values[pair.Key] = pair.Value;
            return copy;
        }

        private Field GetCheckedField(string fieldName, Type valueType)
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            Field field = Schema.GetField(fieldName);
            if (field == null)
                throw new ArgumentException("The schema has no field named " + fieldName + ".", nameof(fieldName));
            if (field.ValueType != valueType)
                throw new ArgumentException("The field " + fieldName + " holds " + field.ValueType + ", not " + valueType + ".", nameof(fieldName));
            return field;
        }
    }
}
