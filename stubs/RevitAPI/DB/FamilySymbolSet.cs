// Stand-in for Autodesk.Revit.DB.FamilySymbolSet: a set of family symbols.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilySymbolSet : IEnumerable
    {
        private readonly List<FamilySymbol> items = new List<FamilySymbol>();

        public int Size
        {
            get { return items.Count; }
        }

        public bool Insert(FamilySymbol item)
        {
            if (item == null || items.Contains(item))
                return false;
            items.Add(item);
            return true;
        }

        public FamilySymbolSetIterator ForwardIterator()
        {
            return new FamilySymbolSetIterator(GetEnumerator());
        }

        public IEnumerator GetEnumerator()
        {
            return new List<FamilySymbol>(items).GetEnumerator();
        }
    }
}
