// Stand-in for Autodesk.Revit.DB.GeometryElement (Revit API): the geometry objects of an element.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;

        /// <summary>Stand-in only: geometry that an element of the model holds.</summary>
        public GeometryElement(IEnumerable<GeometryObject> objects)
        {
            _objects = objects.ToList();
        }

        public GeometryElement GetTransformed(Transform transform) =>
            new GeometryElement(_objects.Select(o => o.TransformedBy(transform)));

        internal override GeometryObject TransformedBy(Transform transform) => GetTransformed(transform);

        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
