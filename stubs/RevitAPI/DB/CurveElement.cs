// Stand-in for Autodesk.Revit.DB.CurveElement: a model or detail curve, drawn in a line style.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        internal readonly List<ElementId> LineStyleIds = new List<ElementId>();

        public ICollection<ElementId> GetLineStyleIds()
        {
            return new List<ElementId>(LineStyleIds);
        }
    }
}
