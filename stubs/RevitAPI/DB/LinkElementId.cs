// Stand-in for Autodesk.Revit.DB.LinkElementId (Revit): the id of an element of this document (the
// stand-in has no linked documents).
namespace Autodesk.Revit.DB
{
    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
        }

        public ElementId HostElementId { get; private set; }
    }
}
