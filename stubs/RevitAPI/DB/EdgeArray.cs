// Stand-in for Autodesk.Revit.DB.EdgeArray (Revit API): an ordered list of edges (one edge loop).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    public class EdgeArray : IEnumerable
    {
        private readonly List<Edge> _items = new List<Edge>();

        public EdgeArray() { }

        internal EdgeArray(IEnumerable<Edge> items) { _items.AddRange(items); }

        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;

        [IndexerName("Items")]
        public Edge this[int index] { get => _items[index]; set => _items[index] = value; }

        public Edge get_Item(int index) => _items[index];
        public void Append(Edge item) => _items.Add(item);
        public void Clear() => _items.Clear();
        public EdgeArrayIterator ForwardIterator() => new EdgeArrayIterator(_items);
        public IEnumerator GetEnumerator() => ForwardIterator();
    }
}
