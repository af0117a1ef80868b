// Stand-in for Autodesk.Revit.DB.JoinGeometryUtils: the geometry joins between elements (the stand-in's
// elements keep the ids of the elements joined to them).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class JoinGeometryUtils
    {
        public static ICollection<ElementId> GetJoinedElements(Document document, Element element)
        {
            return new List<ElementId>(element.JoinedElementIds);
        }
    }
}
