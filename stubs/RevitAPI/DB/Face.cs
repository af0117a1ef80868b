// Stand-in for Autodesk.Revit.DB.Face (Revit API): a bounded surface of a solid, with its edge loops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        internal const double Tolerance = 1e-6;

        public EdgeArrayArray EdgeLoops { get; }

        protected Face(IEnumerable<IEnumerable<Edge>> loops)
        {
            EdgeLoops = new EdgeArrayArray(loops.Select(l => new EdgeArray(l)));
        }

        /// <summary>Set when the face comes from an element's geometry asked for with ComputeReferences.</summary>
        public Reference Reference { get; internal set; }

        public abstract double Area { get; }

        /// <summary>The nearest point of the face, or null when the point does not project onto it.</summary>
        public abstract IntersectionResult Project(XYZ point);

        /// <summary>Crossing points of a straight piece of curve with the face.</summary>
        internal abstract List<IntersectionResult> CrossLine(Line line);

        /// <summary>The face with its edges swapped through map (shared edges stay shared).</summary>
        internal abstract Face TransformedWith(Transform transform, Func<Edge, Edge> map);

        public abstract Mesh Triangulate();

        internal override GeometryObject TransformedBy(Transform transform)
        {
            var map = new Dictionary<Edge, Edge>();
            return TransformedWith(transform, e => map.TryGetValue(e, out Edge n) ? n : (map[e] = (Edge)e.TransformedBy(transform)));
        }

        protected IEnumerable<IEnumerable<Edge>> MapLoops(Func<Edge, Edge> map) =>
            EdgeLoops.Cast<EdgeArray>().Select(l => l.Cast<Edge>().Select(map).ToList()).ToList();

        public SetComparisonResult Intersect(Curve curve)
        {
            IntersectionResultArray results;
            return Intersect(curve, out results);
        }

        /// <summary>Overlap with the crossing points, or Disjoint. Curves are followed chord by chord.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            var found = new List<IntersectionResult>();
            if (curve is Line line)
            {
                found.AddRange(CrossLine(line));
            }
            else
            {
                IList<XYZ> pts = curve.Tessellate();
                for (int i = 0; i < pts.Count - 1; i++)
                    found.AddRange(CrossLine(Line.CreateBound(pts[i], pts[i + 1])));
            }
            foreach (IntersectionResult r in found)
            {
                if (!results.Cast<IntersectionResult>().Any(x => x.XYZPoint.DistanceTo(r.XYZPoint) < Tolerance))
                {
                    r.Parameter = curve.Project(r.XYZPoint).Parameter;
                    results.Append(r);
                }
            }
            return results.IsEmpty ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }

        // The material of the face (a test gives it).
        public ElementId MaterialElementId { get; set; } = ElementId.InvalidElementId;
    }
}
