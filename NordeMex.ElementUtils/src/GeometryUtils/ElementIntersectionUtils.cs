/*
 * Finds which beams from a supplied list intersect one given beam, using the API's
 * element-intersection filter on each candidate.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils.GeometryUtils
{
    public class ElementIntersectionUtils
    {
        public static List<FamilyInstance> GetBeamsIntersectingBem(Document doc, FamilyInstance beam, List<FamilyInstance> allBeams)
        {
            List<FamilyInstance> list = new List<FamilyInstance>();
            try
            {
                FamilyInstance familyInstance = beam;
                if (familyInstance != null)
                {
                    ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(beam);
                    // FindAll assigns the result only after it finishes, so an exception while
                    // filtering leaves the returned list empty rather than partial.
                    list = allBeams.FindAll(x => filter.PassesFilter(x));
                        
                }
            }
            catch
            {
            }

            return list;
        }
    }
}
