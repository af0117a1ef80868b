// Stand-in for the host's Autodesk.Revit.DB.Reference (Revit): a reference to an element, as picks return it.
namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element) : this(element.Id) { }

        // Stand-in only: a point pick on an element (the host's selection makes these).
        public Reference(Element element, XYZ globalPoint) : this(element.Id)
        {
            GlobalPoint = globalPoint;
        }

        internal Reference(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; private set; }

        // Where the pick hit, for references from a point pick.
        public XYZ GlobalPoint { get; internal set; }

        public string ConvertToStableRepresentation(Document document)
        {
            Element element = document.GetElement(ElementId);
            return element == null ? ElementId.ToString() : element.UniqueId;
        }
    }
}
