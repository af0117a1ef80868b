// Stand-in for Autodesk.Revit.DB.FaceArray (Revit API): the faces of a solid.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArray : IEnumerable
    {
        private readonly List<Face> _items = new List<Face>();

        public FaceArray() { }

        internal FaceArray(IEnumerable<Face> items) { _items.AddRange(items); }

        public int Size => _items.Count;

        public Face get_Item(int index) => _items[index];
        public void Append(Face item) => _items.Add(item);
        public FaceArrayIterator ForwardIterator() => new FaceArrayIterator(_items);
        public IEnumerator GetEnumerator() => ForwardIterator();
    }
}
