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
    }
}
