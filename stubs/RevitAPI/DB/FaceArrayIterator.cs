// Stand-in for Autodesk.Revit.DB.FaceArrayIterator (Revit API): walks a FaceArray forward.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArrayIterator : IEnumerator
    {
        private readonly IList<Face> _items;
        private int _index = -1;

        internal FaceArrayIterator(IList<Face> items) { _items = items; }

        public object Current => _items[_index];
        public bool MoveNext() => ++_index < _items.Count;
        public void Reset() => _index = -1;
    }
}
