// Stand-in for Autodesk.Revit.DB.ReferencePoint: a reference point; an analytical node names the hub
// it stands for.
namespace Autodesk.Revit.DB
{
    public class ReferencePoint : Element
    {
        private ElementId hubId = ElementId.InvalidElementId;

        public ElementId GetHubId()
        {
            return hubId;
        }

        // Stand-in only: the hub of an analytical node (a test gives it).
        public void SetHubId(ElementId id)
        {
            hubId = id ?? ElementId.InvalidElementId;
        }
    }
}
