/*
 * Finds the family types in a document that represent dampers. It collects element types in the
 * duct accessory category through a category filter, then keeps only family symbols whose family
 * reports the damper part type. Any exception is swallowed. Callers get whatever was gathered by
 * then, which may be an empty list but never null.
 */
using System.Collections.Generic;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

using NordeMex.Geometry;
using NordeMex.Utilities;

namespace NordeMex.MepUtils
{
    public class DamperUtils
    {
        public static List<Element> GetDamperElementTypes(Document doc)
        {
            List<Element> damperTypes = new List<Element>();
            try
            {
                List<int> categoryIds = new List<int>()
                {
                    (int)BuiltInCategory.OST_DuctAccessory
             };

                // The filters built from the category id list are combined with a logical OR, so
                // adding ids to that list widens the search.
                ElementFilter categoryfilter = new LogicalOrFilter(ElementFilterUtils.GetCategoryFilter(categoryIds));
                List<Element> elementTypes = CollectorUtils.GetElementTypes(doc, categoryfilter);
                if (elementTypes != null && elementTypes.Count > 0)
                {
                    foreach (Element element in elementTypes)
                    {
                        // Only FamilySymbol entries carry a family whose part type can be read;
                        // other element types in the category are skipped.
                        if (element is FamilySymbol)
                        {
                            FamilySymbol familySymbol = element as FamilySymbol;
                            if (familySymbol != null && familySymbol.Family != null)
                            {
                                PartType partType = PartTypeUtils.GetPartType(familySymbol.Family);
                                if (partType == PartType.Damper)
                                {
                                    damperTypes.Add(element);
                                }
                            }
                        }
                    }
                }
                categoryfilter.Dispose();
            }
            catch
            {
            }
            return damperTypes;
        }
    }
}
