// Stand-in for the host's Autodesk.Revit.DB.LogicalOrFilter (Revit): elements that pass any of its filters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) : base(new[] { filter1, filter2 }) { }

        internal override bool Matches(Element element) { return Filters.Any(f => f.PassesFilter(element)); }
    }
}
