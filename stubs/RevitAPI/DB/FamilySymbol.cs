// Stand-in for Autodesk.Revit.DB.FamilySymbol: a type of a family.
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : ElementType
    {
        public Family Family { get; set; }

        // Stand-in only: the instance parameters its family declares, with their defaults (a model file's
        // <param instance="true"> on the type); an instance placed of it gets a copy of each.
        internal readonly System.Collections.Generic.List<Parameter> InstanceParameters = new System.Collections.Generic.List<Parameter>();
    }
}
