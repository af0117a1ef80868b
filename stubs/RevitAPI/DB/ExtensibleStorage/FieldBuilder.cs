// Stand-in for Autodesk.Revit.DB.ExtensibleStorage.FieldBuilder: the settings of one field while
// its schema is being built.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class FieldBuilder
    {
        internal FieldBuilder(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }

        internal string FieldName { get; }

        internal Type ValueType { get; }

        internal string Documentation { get; private set; }

        internal UnitType UnitType { get; private set; } = UnitType.UT_Undefined;

        public FieldBuilder SetDocumentation(string documentation)
        {
            Documentation = documentation;
            return this;
        }

        public bool NeedsUnits() =>
            ValueType == typeof(double) || ValueType == typeof(float) || ValueType == typeof(XYZ) || ValueType == typeof(UV);

        public FieldBuilder SetUnitType(UnitType unitType)
        {
            if (!NeedsUnits())
                throw new InvalidOperationException("Only floating-point fields take a unit type.");
            UnitType = unitType;
            return this;
        }
    }
}
