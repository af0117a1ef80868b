// Stand-in for Autodesk.Revit.DB.FamilySymbolSetIterator: walks a set of family symbols.
using System.Collections;

namespace Autodesk.Revit.DB
{
    public class FamilySymbolSetIterator : IEnumerator
    {
        private readonly IEnumerator symbols;

        internal FamilySymbolSetIterator(IEnumerator symbols)
        {
            this.symbols = symbols;
        }

        public object Current
        {
            get { return symbols.Current; }
        }

        public bool MoveNext()
        {
            return symbols.MoveNext();
        }

        public void Reset()
        {
            symbols.Reset();
        }
    }
}
