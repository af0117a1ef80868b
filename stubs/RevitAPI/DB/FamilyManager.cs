// Stand-in for Autodesk.Revit.DB.FamilyManager: the parameters and types of a family document; values
// are set on the current type.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FamilyManager
    {
        private readonly Document document;
        private readonly List<FamilyParameter> parameters = new List<FamilyParameter>();

        internal FamilyManager(Document document)
        {
            this.document = document;
            CurrentType = new FamilyType(document, document.Title);
        }

        public FamilyType CurrentType { get; }

        public FamilyParameterSet Parameters
        {
            get { return new FamilyParameterSet(parameters); }
        }

        public FamilyParameter get_Parameter(string name)
        {
            return parameters.FirstOrDefault(p => p.Definition.Name == name);
        }

        public FamilyParameter get_Parameter(BuiltInParameter parameterId)
        {
            return parameters.FirstOrDefault(p => p.Definition.BuiltInParameter == parameterId && parameterId != BuiltInParameter.INVALID);
        }

        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            document.EnsureModifiable();
            if (get_Parameter(parameterName) != null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family already has a parameter named " + parameterName + ".");
            var definition = new InternalDefinition(parameterName) { ParameterType = parameterType };
            var parameter = new FamilyParameter(document, definition, StorageOf(parameterType), isInstance);
            parameters.Add(parameter);
            return parameter;
        }

        public void RemoveParameter(FamilyParameter familyParameter)
        {
            document.EnsureModifiable();
            parameters.Remove(familyParameter);
            CurrentType.Remove(familyParameter);
        }

        public void Set(FamilyParameter familyParameter, double value)
        {
            SetValue(familyParameter, StorageType.Double, value);
        }

        public void Set(FamilyParameter familyParameter, string value)
        {
            SetValue(familyParameter, StorageType.String, value);
        }

        // The text is read in the document's display units.
        public void SetValueString(FamilyParameter familyParameter, string value)
        {
            double parsed;
            if (familyParameter.StorageType != StorageType.Double || !UnitFormatUtils.TryParse(document.GetUnits(), familyParameter.Definition.UnitType, value, out parsed))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The text is not a value of the parameter.");
            SetValue(familyParameter, StorageType.Double, parsed);
        }

        private void SetValue(FamilyParameter familyParameter, StorageType storageType, object value)
        {
            document.EnsureModifiable();
            if (familyParameter.StorageType != storageType)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The parameter does not hold a value of that kind.");
            CurrentType.Set(familyParameter, value);
        }

        private static StorageType StorageOf(ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.Text:
                case ParameterType.URL:
                    return StorageType.String;
                case ParameterType.Integer:
                case ParameterType.YesNo:
                    return StorageType.Integer;
                case ParameterType.Material:
                case ParameterType.FamilyType:
                    return StorageType.ElementId;
                default:
                    return StorageType.Double;
            }
        }
    }
}
