/*
 * Limits interactive picking to whole elements a hanger may attach to: roofs, floors, structural
 * framing, foundation slabs and reference planes. A shared category filter does the first
 * screening, and AllowElement then narrows two of the categories further. AllowReference rejects
 * every reference, so only element picks can pass.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using static NordeMex.ElementUtils.SelectionFilter;

namespace FenveRex.Extentions.MEP.Common
{
    public class HangerAttachesToFilter : ISelectionFilter
    {
        /// <summary>
        /// Categories handed to the shared category filter in the constructor. Editing this list
        /// changes what AllowElement accepts, but the text from GetCategoryListAsString is separate
        /// and does not follow it.
        /// </summary>
        public static BuiltInCategory[] _allowedCategories = new BuiltInCategory[] 
        {
            BuiltInCategory.OST_Roofs,
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_StructuralFoundation,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_CLines
        };

        NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter _categoryFilter = null;

        public HangerAttachesToFilter()
        {
            _categoryFilter = new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(_allowedCategories, false);
        }

        public bool AllowElement(Element elem)
        {
            try
            {
                if (_categoryFilter.AllowElement(elem))
                {
                    // Within the foundation category only a Floor whose type is flagged as a
                    // foundation slab passes; every other foundation element returns false.
                    if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
                    {
                        Floor f = elem as Floor;
                        if (f != null && f.FloorType != null && f.FloorType.IsFoundationSlab)
                        {
                            return true;
                        }
                        return false;
                    }
                    // Elements of this category that are not ReferencePlane objects are refused.
                    if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CLines && !(elem is ReferencePlane))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch { }
            // Reached when the category filter rejects the element or when testing throws, for
            // example on an element with no category, so both cases refuse the pick.
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }


        public string GetCategoryListAsString()
        {
            return "Roofs, Floors, Structural Foundations, Structural Framing, RefrecePlane";
        }
    }
}
