// Stand-in for the host's Autodesk.Revit.DB.ParameterSetIterator (Revit).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ParameterSetIterator : IEnumerator
    {
        private readonly IEnumerator<Parameter> _inner;

        internal ParameterSetIterator(List<Parameter> items) { _inner = items.GetEnumerator(); }

        public object Current { get { return _inner.Current; } }
        public bool MoveNext() { return _inner.MoveNext(); }
        public void Reset() { _inner.Reset(); }
    }
}
