// Stand-in for Autodesk.Revit.DB.DefinitionGroup: a named group of a shared-parameter file.
namespace Autodesk.Revit.DB
{
    public class DefinitionGroup
    {
        internal DefinitionGroup(int id, string name)
        {
            Id = id;
            Name = name;
            Definitions = new Definitions();
        }

        // The group's number in the file's GROUP column.
        internal int Id { get; }

        public string Name { get; }

        public Definitions Definitions { get; }
    }
}
