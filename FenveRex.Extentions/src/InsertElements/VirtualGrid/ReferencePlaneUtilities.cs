/*
 * Creates a reference plane through two points, with the global Z axis as its cut vector and no
 * view; a null result or any exception gives null.
 */
using System;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    public static class ReferencePlaneUtilities
    {
        public static ReferencePlane CreateReferencePlane(Document doc, XYZ start, XYZ end)
        {
            try
            {
                ReferencePlane rp = doc.Create.NewReferencePlane(start, end, XYZ.BasisZ, null);
                if (rp != null) return rp;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
