// Stand-in for the host's Autodesk.Revit.DB.InternalDefinition (Revit): the definition of a
// parameter held by an element (built-in, shared or project parameter).
namespace Autodesk.Revit.DB
{
    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter = BuiltInParameter.INVALID)
            : base(name)
        {
            BuiltInParameter = builtInParameter;
        }

        public BuiltInParameter BuiltInParameter { get; private set; }
        public bool Visible { get; set; } = true;

        public bool VariesAcrossGroups { get; private set; }

        // The groups whose members' values of this parameter were made to differ (none here: values
        // are per element already).
        public System.Collections.Generic.ICollection<ElementId> SetAllowVaryBetweenGroups(Document document, bool allowVaryBetweenGroups)
        {
            document.EnsureModifiable();
            VariesAcrossGroups = allowVaryBetweenGroups;
            return new System.Collections.Generic.List<ElementId>();
        }
    }
}
