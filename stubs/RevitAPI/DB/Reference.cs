// Stand-in for the host's Autodesk.Revit.DB.Reference (Revit): a reference to an element, as picks return it.
namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element) : this(element.Id) { }

        internal Reference(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; private set; }

        // Where the pick hit the element (the picks that give a point set it).
        public XYZ GlobalPoint { get; set; }
    }
}
