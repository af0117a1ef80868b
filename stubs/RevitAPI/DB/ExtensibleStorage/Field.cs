// Stand-in for Autodesk.Revit.DB.ExtensibleStorage.Field: one named, typed field of a schema.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Field
    {
        internal Field(Schema schema, string fieldName, Type valueType, string documentation, UnitType unitType)
        {
            Schema = schema;
            FieldName = fieldName;
            ValueType = valueType;
            Documentation = documentation;
            UnitType = unitType;
        }

        public Schema Schema { get; }

        public string FieldName { get; }

        public Type ValueType { get; }

        public string Documentation { get; }

        public UnitType UnitType { get; }
    }
}
