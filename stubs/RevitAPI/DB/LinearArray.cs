// Stand-in for Autodesk.Revit.DB.LinearArray: copies of elements spaced along a vector. With the
// anchor on the last member the vector reaches the last copy; otherwise it is the step between copies.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LinearArray : Element
    {
        public static ICollection<ElementId> ArrayElementWithoutAssociation(Document document, View view, ElementId elementToArray, int count, XYZ translation, ArrayAnchorMember anchorMember)
        {
            return ArrayElementsWithoutAssociation(document, view, new List<ElementId> { elementToArray }, count, translation, anchorMember);
        }

        // The originals stay; count - 1 copies of each are made.
        public static ICollection<ElementId> ArrayElementsWithoutAssociation(Document document, View view, ICollection<ElementId> elementsToArray, int count, XYZ translation, ArrayAnchorMember anchorMember)
        {
            if (count < 2)
                throw new Autodesk.Revit.Exceptions.ArgumentException("An array needs at least two members.");
            XYZ step = anchorMember == ArrayAnchorMember.Last ? translation / (count - 1) : translation;
            var copies = new List<ElementId>();
            for (int i = 1; i < count; i++)
            {
                foreach (ElementId id in elementsToArray)
                    copies.AddRange(ElementTransformUtils.CopyElement(document, id, step * i));
            }
            return copies;
        }
    }
}
