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

        // The planar faces of a wall's solids that look to the side: the exterior side is the
        // wall's orientation.
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType sideType)
        {
            var wall = hostObject as Wall;
            GeometryElement geometry = hostObject.get_Geometry(new Options { ComputeReferences = true });
            if (wall == null || wall.Orientation == null || geometry == null)
                return new List<Reference>();
            XYZ side = sideType == ShellLayerType.Exterior ? wall.Orientation : wall.Orientation.Negate();
            return geometry.OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).OfType<PlanarFace>()
                .Where(f => f.FaceNormal.DotProduct(side) > 1 - 1e-9).Select(f => f.Reference).ToList();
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
