// Stand-in for Autodesk.Revit.DB.HostObjectUtils: references to the top and bottom faces of floors,
// roofs and ceilings (the planar faces of their solids that look up or down).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class HostObjectUtils
    {
        public static IList<Reference> GetTopFaces(HostObject hostObject)
        {
            return Faces(hostObject, 1);
        }

        public static IList<Reference> GetBottomFaces(HostObject hostObject)
        {
            return Faces(hostObject, -1);
        }

        private static IList<Reference> Faces(HostObject hostObject, int side)
        {
            GeometryElement geometry = hostObject.get_Geometry(new Options { ComputeReferences = true });
            if (geometry == null)
                return new List<Reference>();
            return geometry.OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).OfType<PlanarFace>()
                .Where(f => f.FaceNormal.Z * side > 1e-9).Select(f => f.Reference).ToList();
        }
    }
}
