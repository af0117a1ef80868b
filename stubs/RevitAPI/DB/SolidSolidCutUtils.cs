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

        // The last argument (whether faces of the cutting solid are split) changes nothing here.
        public static void AddCutBetweenSolids(Document document, Element solidToBeCut, Element cuttingSolid, bool splitFacesOfCuttingSolid)
        {
            AddCutBetweenSolids(document, solidToBeCut, cuttingSolid);
        }

        // Whether cuttingElement may cut cutElement: not where that cut or the opposite one stands,
        // nor for an element with itself or without a document.
        public static bool CanElementCutElement(Element cuttingElement, Element cutElement, out CutFailureReason reason)
        {
            reason = CutFailureReason.CutAllowed;
            if (cuttingElement == null || cutElement == null || cuttingElement.Document == null || cuttingElement.Id == cutElement.Id)
                reason = CutFailureReason.CutNotAppropriateForElements;
            else if (CutRelations.Of(cutElement, false).Any(c => c.Cut == cutElement.Id.IntegerValue && c.Cutting == cuttingElement.Id.IntegerValue))
                reason = CutFailureReason.CutAlreadyExists;
            else if (CutRelations.Of(cutElement, false).Any(c => c.Cut == cuttingElement.Id.IntegerValue && c.Cutting == cutElement.Id.IntegerValue))
                reason = CutFailureReason.OppositeCutExists;
            return reason == CutFailureReason.CutAllowed;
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
