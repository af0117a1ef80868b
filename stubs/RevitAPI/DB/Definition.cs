// Stand-in for the host's Autodesk.Revit.DB.Definition (Revit): the name and kind of a parameter.
namespace Autodesk.Revit.DB
{
    public abstract class Definition
    {
        protected Definition(string name) { Name = name; }

        public string Name { get; private set; }
        public ParameterType ParameterType { get; internal set; }
        public UnitType UnitType { get { return UnitUtils.GetUnitType(ParameterType); } }
        // The group the parameter is shown under; INVALID is the host's "Other" group.
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;
    }
}
