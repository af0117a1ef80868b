using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.InsertElements
{
    /// <summary>
    /// The room or space an element stands in, called on the element (part 008's
    /// ElementInfoCS.GetSpatialElement(Element, bool)): the space first unless roomFirst.
    /// </summary>
    public static class SpatialElementExtentions
    {
        public static SpatialElement GetSpatialElement(this Element element, bool roomFirst = false)
        {
            return ElementInfoCS.GetSpatialElement(element, roomFirst);
        }
    }
}
