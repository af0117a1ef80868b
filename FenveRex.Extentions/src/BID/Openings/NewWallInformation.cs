using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.BID.Openings
{
    /// <summary>
    /// The faces of a host (wall, floor, roof) that the openings are cut through: faces compared by their plane and
    /// size, and the host's own faces (with their references) standing for faces found elsewhere.
    /// </summary>
    public static class NewWallInformation
    {
        private const double Tolerance = 1e-6;

        /// <summary>
        /// The same face, or two planar faces on one plane (same normal) with the same area.
        /// </summary>
        public static bool IsFacesEqual(Face face1, Face face2)
        {
            if (face1 == null || face2 == null)
                return false;
            if (ReferenceEquals(face1, face2))
                return true;
            PlanarFace p1 = face1 as PlanarFace;
            PlanarFace p2 = face2 as PlanarFace;
            if (p1 == null || p2 == null)
                return false;
            return p1.FaceNormal.IsAlmostEqualTo(p2.FaceNormal)
                && Math.Abs((p2.Origin - p1.Origin).DotProduct(p1.FaceNormal)) < Tolerance
                && Math.Abs(p1.Area - p2.Area) < Tolerance;
        }

        /// <summary>
        /// For each face, the host's own face equal to it (from the host's geometry with references, so that
        /// a family can be placed on it); a face that has no equal on the host is kept as given.
        /// </summary>
        public static List<Face> GetFacesWithReferences(Element host, List<Face> faces, Options options)
        {
            if (host == null || faces == null)
                return faces;
            if (options == null)
                options = new Options { ComputeReferences = true };
            List<Face> hostFaces = new List<Face>();
            GeometryElement geometry = host.get_Geometry(options);
            if (geometry != null)
            {
                foreach (GeometryObject geometryObject in geometry)
                {
                    Solid solid = geometryObject as Solid;
                    if (solid != null)
                        hostFaces.AddRange(solid.Faces.Cast<Face>());
                }
            }
            return faces.Select(face => hostFaces.FirstOrDefault(hostFace => IsFacesEqual(hostFace, face)) ?? face).ToList();
        }
    }
}
