// Stand-in for Autodesk.Revit.DB.FilteredElementIterator: walks the elements a collector passes.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FilteredElementIterator : IEnumerator<Element>
    {
        private readonly List<Element> elements;
        private int position = -1;

        internal FilteredElementIterator(IEnumerable<Element> elements)
        {
            this.elements = new List<Element>(elements);
        }

        public Element Current
        {
            get { return position >= 0 && position < elements.Count ? elements[position] : null; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            if (position < elements.Count)
                position++;
            return position < elements.Count;
        }

        public void Reset()
        {
            position = -1;
        }

        public void Dispose()
        {
        }
    }
}
