// Stand-in for Autodesk.Revit.DB.SolidSolidCutUtils (Revit API): cuts of one solid element by
// another. AddCutBetweenSolids records a cut in the document, as the host does.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class SolidSolidCutUtils
    {
        public static void AddCutBetweenSolids(Document document, Element solidToBeCut, Element cuttingSolid)
        {
            document.EnsureModifiable();
            CutRelations.Add(document, solidToBeCut, cuttingSolid, false);
        }

        public static ICollection<ElementId> GetCuttingSolids(Element element)
        {
            return CutRelations.Of(element, false).Where(c => c.Cut == element.Id.IntegerValue).Select(c => new ElementId(c.Cutting)).ToList();
        }

        public static ICollection<ElementId> GetSolidsBeingCut(Element element)
        {
            return CutRelations.Of(element, false).Where(c => c.Cutting == element.Id.IntegerValue).Select(c => new ElementId(c.Cut)).ToList();
        }
    }
}
