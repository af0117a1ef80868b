// Stand-in for Autodesk.Revit.DB.InstanceVoidCutUtils (Revit API): cuts of elements by the voids of
// family instances. AddInstanceVoidCut records a cut in the document, as the host does.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class InstanceVoidCutUtils
    {
        public static void AddInstanceVoidCut(Document document, Element element, Element cuttingInstance)
        {
            document.EnsureModifiable();
            CutRelations.Add(document, element, cuttingInstance, true);
        }

        // Host elements (walls, floors, roofs, ...) may be cut by the voids of instances.
        public static bool CanBeCutWithVoid(Element element)
        {
            return element is HostObject;
        }

        public static ICollection<ElementId> GetCuttingVoidInstances(Element element)
        {
            return CutRelations.Of(element, true).Where(c => c.Cut == element.Id.IntegerValue).Select(c => new ElementId(c.Cutting)).ToList();
        }

        public static ICollection<ElementId> GetElementsBeingCut(Element element)
        {
            return CutRelations.Of(element, true).Where(c => c.Cutting == element.Id.IntegerValue).Select(c => new ElementId(c.Cut)).ToList();
        }
    }
}
