// Stand-in for the host's Autodesk.Revit.DB.LogicalAndFilter (Revit): elements that pass all its filters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) : base(new[] { filter1, filter2 }) { }

        internal override bool Matches(Element element) { return Filters.All(f => f.PassesFilter(element)); }
    }
}
