// Stand-in for Autodesk.Revit.DB.Definitions: the parameters of one group of a shared-parameter
// file.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Definitions : IEnumerable<Definition>
    {
        private readonly List<ExternalDefinition> definitions = new List<ExternalDefinition>();

        public int Size
        {
            get { return definitions.Count; }
        }

        internal void Add(ExternalDefinition definition)
        {
            definitions.Add(definition);
        }

        internal IEnumerable<ExternalDefinition> External
        {
            get { return definitions; }
        }

        public IEnumerator<Definition> GetEnumerator()
        {
            return definitions.Cast<Definition>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
