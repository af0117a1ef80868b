/*
 * The contract for grouping elements by spatial element. It fills the selected elements list and
 * an element-to-space id map, both passed by ref. A document is optional, and a flag limits the
 * search to elements of the same type.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    public interface I_InterferenceElementFillManager
    {
        void FillSpatialElementCategoriesList(
            Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary,
            ref List<Element> selectedElements,
            ref Dictionary<int, int> elementSpaceDictionary,
            Document doc = null,
            bool searchOnlyForElementsWithSameType = false);
    }
}
