// Stand-in for the host's Autodesk.Revit.DB.ElementSetIterator (Revit).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementSetIterator : IEnumerator
    {
        private readonly IEnumerator<Element> _inner;

        internal ElementSetIterator(List<Element> items) { _inner = items.GetEnumerator(); }

        public object Current { get { return _inner.Current; } }
        public bool MoveNext() { return _inner.MoveNext(); }
        public void Reset() { _inner.Reset(); }
    }
}
