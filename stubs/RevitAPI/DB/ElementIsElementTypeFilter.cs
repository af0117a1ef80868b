// Stand-in for the host's Autodesk.Revit.DB.ElementIsElementTypeFilter (Revit): element types (or,
// inverted, everything else).
namespace Autodesk.Revit.DB
{
    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : this(false) { }
        public ElementIsElementTypeFilter(bool inverted) { Inverted = inverted; }

        internal override bool Matches(Element element) { return element is ElementType; }
    }
}
