// Stand-in for Autodesk.Revit.DB.DefinitionGroups: the groups of a shared-parameter file; a new
// group is written to the file at once.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly DefinitionFile file;
        private readonly List<DefinitionGroup> groups = new List<DefinitionGroup>();

        internal DefinitionGroups(DefinitionFile file)
        {
            this.file = file;
        }

        [System.Runtime.CompilerServices.IndexerName("Group")]
        public DefinitionGroup this[string name]
        {
            get { return groups.FirstOrDefault(g => g.Name == name); }
        }

        // The indexer as C# callers of the host's Item property write it.
        public DefinitionGroup get_Item(string name)
        {
            return this[name];
        }

        public DefinitionGroup Create(string name)
        {
            if (string.IsNullOrEmpty(name) || this[name] != null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The group name is empty or already used.");
            var group = new DefinitionGroup(groups.Count == 0 ? 1 : groups.Max(g => g.Id) + 1, name);
            groups.Add(group);
            group.Definitions.File = file;
            file.Save();
            return group;
        }

        internal DefinitionGroup ById(int id)
        {
            return groups.FirstOrDefault(g => g.Id == id);
        }

        internal void Add(DefinitionGroup group)
        {
            groups.Add(group);
            group.Definitions.File = file;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator()
        {
            return groups.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
