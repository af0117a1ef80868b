// Stand-in for Autodesk.Revit.DB.FamilyType: a type of a family document, with its parameter values.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyType
    {
        private readonly Document document;
        private readonly Dictionary<FamilyParameter, object> values = new Dictionary<FamilyParameter, object>();

        internal FamilyType(Document document, string name)
        {
            this.document = document;
            Name = name;
        }

        public string Name { get; }

        public double? AsDouble(FamilyParameter familyParameter)
        {
            object value;
            return values.TryGetValue(familyParameter, out value) && value is double ? (double?)value : null;
        }

        public int? AsInteger(FamilyParameter familyParameter)
        {
            object value;
            return values.TryGetValue(familyParameter, out value) && value is int ? (int?)value : null;
        }

        public string AsString(FamilyParameter familyParameter)
        {
            object value;
            return values.TryGetValue(familyParameter, out value) ? value as string : null;
        }

        public ElementId AsElementId(FamilyParameter familyParameter)
        {
            object value;
            return values.TryGetValue(familyParameter, out value) ? value as ElementId : null;
        }

        // A length or other double shown in the document's display units.
        public string AsValueString(FamilyParameter familyParameter)
        {
            double? value = AsDouble(familyParameter);
            return value == null ? null : UnitFormatUtils.FormatValueToString(document.GetUnits(), familyParameter.Definition.UnitType, value.Value, false, false, null);
        }

        internal void Set(FamilyParameter familyParameter, object value)
        {
            values[familyParameter] = value;
        }

        internal bool IsEmpty
        {
            get { return values.Count == 0; }
        }

        internal void CopyValues(FamilyType from)
        {
            foreach (var pair in from.values)
                values[pair.Key] = pair.Value;
        }

        internal void Remove(FamilyParameter familyParameter)
        {
            values.Remove(familyParameter);
        }
    }
}
