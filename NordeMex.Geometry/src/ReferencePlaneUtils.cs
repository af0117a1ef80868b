/*
 * Creates a reference plane in a view from a bubble end, free end and cut vector, then names it;
 * if creation or naming throws, null is returned.
 */
using Autodesk.Revit.DB;

namespace NordeMex.Geometry
{
    public class ReferencePlaneUtils
    {
        public static ReferencePlane CreateReferencePlane(
            Document doc,
            View view,
            XYZ bubbleEnd,
            XYZ freeEnd,
            XYZ cutVec,
            string name)
        {
            try
            {
                ReferencePlane rp = doc.Create.NewReferencePlane(bubbleEnd, freeEnd, cutVec, view);
                rp.Name = name;

                return rp;
            }
            catch
            {
                return null;
            }
        }

    }
}
