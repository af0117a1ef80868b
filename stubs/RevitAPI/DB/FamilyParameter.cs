// Stand-in for Autodesk.Revit.DB.FamilyParameter: a parameter of a family document; each family type
// holds its own value of it.
namespace Autodesk.Revit.DB
{
    public class FamilyParameter
    {
        private readonly Document document;

        internal FamilyParameter(Document document, InternalDefinition definition, StorageType storageType, bool isInstance)
        {
            this.document = document;
            Definition = definition;
            StorageType = storageType;
            IsInstance = isInstance;
        }

        public InternalDefinition Definition { get; }

        public StorageType StorageType { get; }

        public bool IsInstance { get; }

        public bool IsShared { get; internal set; }

        // The formula that gives its value; null for none.
        public string Formula { get; internal set; }

        public DisplayUnitType DisplayUnitType
        {
            get { return document.GetUnits().GetFormatOptions(Definition.UnitType).DisplayUnits; }
        }
    }
}
