// Stand-in for Autodesk.Revit.DB.Opening: an opening cut in a host, rectangular or by a boundary.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        public Element Host { get; set; }

        public bool IsRectBoundary
        {
            get { return BoundaryRect != null && BoundaryRect.Count == 2; }
        }

        // Two opposite corners of a rectangular opening.
        public IList<XYZ> BoundaryRect { get; set; }
    }
}
