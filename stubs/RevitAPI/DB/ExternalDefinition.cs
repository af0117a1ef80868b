// Stand-in for Autodesk.Revit.DB.ExternalDefinition: one parameter of a shared-parameter file.
using System;

namespace Autodesk.Revit.DB
{
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(Guid guid, string name, string dataType, string dataCategory, bool visible) : base(name)
        {
            GUID = guid;
            DataType = dataType;
            DataCategory = dataCategory;
            Visible = visible;
            ParameterType = ParseParameterType(dataType);
        }

        public Guid GUID { get; }

        public bool Visible { get; }

        // The DATATYPE and DATACATEGORY columns as the file holds them.
        internal string DataType { get; }

        internal string DataCategory { get; }

        // The file writes a parameter type in capitals without separators (YESNO, HVAC_DENSITY).
        private static ParameterType ParseParameterType(string dataType)
        {
            string key = (dataType ?? string.Empty).Replace("_", string.Empty);
            foreach (ParameterType type in System.Enum.GetValues(typeof(ParameterType)))
            {
                if (string.Equals(type.ToString(), key, System.StringComparison.OrdinalIgnoreCase))
                    return type;
            }
            return ParameterType.Invalid;
        }
    }
}
