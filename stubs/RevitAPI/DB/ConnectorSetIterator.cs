// Stand-in for Autodesk.Revit.DB.ConnectorSetIterator (Revit): walks a connector set.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ConnectorSetIterator : IEnumerator
    {
        private readonly IEnumerator<Connector> _inner;

        internal ConnectorSetIterator(List<Connector> items) { _inner = items.GetEnumerator(); }

        public object Current { get { return _inner.Current; } }
        public bool MoveNext() { return _inner.MoveNext(); }
        public void Reset() { _inner.Reset(); }
    }
}
