// Stand-in for Autodesk.Revit.DB.Solid (Revit API): a closed body given by its faces and the edges they share.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
        internal Solid(IEnumerable<Face> faces, IEnumerable<Edge> edges, double volume)
        {
            Faces = new FaceArray(faces);
            Edges = new EdgeArray(edges);
            Volume = volume;
        }

        // Stand-in only: the corners of a box solid that a model file gave (to write it back).
        internal XYZ BoxMin { get; set; }
        internal XYZ BoxMax { get; set; }

        public FaceArray Faces { get; }
        public EdgeArray Edges { get; }
        public double Volume { get; }
        public double SurfaceArea => Faces.Cast<Face>().Sum(f => f.Area);

        // A box's centre; for another solid, the mean of its edges' distinct end points.
        public XYZ ComputeCentroid()
        {
            if (BoxMin != null)
                return (BoxMin + BoxMax) * 0.5;
            var points = new List<XYZ>();
            foreach (Edge edge in Edges)
                foreach (XYZ p in new[] { edge.AsCurve().GetEndPoint(0), edge.AsCurve().GetEndPoint(1) })
                    if (!points.Any(q => q.IsAlmostEqualTo(p)))
                        points.Add(p);
            return points.Aggregate(XYZ.Zero, (sum, p) => sum + p) * (1.0 / points.Count);
        }

        internal override GeometryObject TransformedBy(Transform transform)
        {
            var map = new Dictionary<Edge, Edge>();
            Edge Map(Edge e) => map.TryGetValue(e, out Edge n) ? n : (map[e] = (Edge)e.TransformedBy(transform));
            List<Face> faces = Faces.Cast<Face>().Select(f => f.TransformedWith(transform, Map)).ToList();
            double scale = System.Math.Abs(transform.BasisX.TripleProduct(transform.BasisY, transform.BasisZ));
            return new Solid(faces, Edges.Cast<Edge>().Select(Map).ToList(), Volume * scale);
        }
    }
}
