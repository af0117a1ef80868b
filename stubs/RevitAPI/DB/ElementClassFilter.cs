// Stand-in for the host's Autodesk.Revit.DB.ElementClassFilter (Revit): elements of a class (or a
// class derived from it).
using System;

namespace Autodesk.Revit.DB
{
    public class ElementClassFilter : ElementQuickFilter
    {
        public ElementClassFilter(Type type) : this(type, false) { }

        public ElementClassFilter(Type type, bool inverted)
        {
            if (type == null || !typeof(Element).IsAssignableFrom(type))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not an element class.");
            ElementClass = type;
            Inverted = inverted;
        }

        public Type ElementClass { get; private set; }

        internal override bool Matches(Element element) { return ElementClass.IsInstanceOfType(element); }
    }
}
