// Stand-in for Autodesk.Revit.DB.CylindricalFace (Revit API): the side of an extruded arc, a piece
// of a cylinder between two angles and two heights along its axis.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CylindricalFace : Face
    {
        private readonly Arc _arc;
        private readonly double _height;

        /// <summary>The arc's sweep pushed along its normal by height.</summary>
        internal CylindricalFace(Arc arc, double height, IEnumerable<IEnumerable<Edge>> loops) : base(loops)
        {
            _arc = arc;
            _height = height;
        }

        public XYZ Origin => _arc.Center;
        public XYZ Axis => _arc.Normal;
        public double Radius => _arc.Radius;

        /// <summary>The outward normal at (u, v): u the angle from the arc's X direction, v the height along the axis.</summary>
        public XYZ ComputeNormal(UV uv)
        {
            return (_arc.XDirection * Math.Cos(uv.U) + _arc.YDirection * Math.Sin(uv.U)).Normalize();
        }

        public override double Area => _arc.Length * _height;

        private IntersectionResult OnSurface(XYZ point)
        {
            XYZ v = point - _arc.Center;
            double h = v.DotProduct(Axis);
            if (h < -Tolerance || h > _height + Tolerance)
                return null;
            XYZ foot = _arc.Center + Axis * h;
            if (point.DistanceTo(foot) < 1e-12)
                return null;
            XYZ onBase = _arc.Center + (point - foot).Normalize() * Radius;
            // The projection must fall on the arc's sweep.
            IntersectionResult r = _arc.Project(onBase);
            if (r.Distance > Tolerance)
                return null;
            XYZ q = onBase + Axis * h;
            return new IntersectionResult { XYZPoint = q, UVPoint = new UV(r.Parameter, h), Distance = q.DistanceTo(point) };
        }

        public override IntersectionResult Project(XYZ point) => OnSurface(point);

        internal override List<IntersectionResult> CrossLine(Line line)
        {
            var found = new List<IntersectionResult>();
            // Solve |radial part of (o + t d - c)| = r.
            XYZ m = line.Origin - _arc.Center;
            XYZ mr = m - Axis * m.DotProduct(Axis);
            XYZ dr = line.Direction - Axis * line.Direction.DotProduct(Axis);
            double a = dr.DotProduct(dr), b = 2 * mr.DotProduct(dr), c = mr.DotProduct(mr) - Radius * Radius;
            if (a < 1e-12)
                return found;
            double disc = b * b - 4 * a * c;
            if (disc < 0)
                return found;
            foreach (double t in new[] { (-b - Math.Sqrt(disc)) / (2 * a), (-b + Math.Sqrt(disc)) / (2 * a) })
            {
                if (!line.Contains(t))
                    continue;
                IntersectionResult r = OnSurface(line.PointAt(t));
                if (r != null && r.Distance < Tolerance)
                    found.Add(new IntersectionResult { XYZPoint = r.XYZPoint, UVPoint = r.UVPoint, Parameter = t });
            }
            return found;
        }

        internal override Face TransformedWith(Transform transform, Func<Edge, Edge> map) =>
            new CylindricalFace((Arc)_arc.CreateTransformed(transform), _height * transform.OfVector(Axis).GetLength(), MapLoops(map));

        /// <summary>Two rows of points, bottom and top, joined in triangles.</summary>
        public override Mesh Triangulate()
        {
            IList<XYZ> bottom = _arc.Tessellate();
            List<XYZ> vertices = bottom.Concat(bottom.Select(p => p + Axis * _height)).ToList();
            int n = bottom.Count;
            var triangles = new List<int[]>();
            for (int i = 0; i < n - 1; i++)
            {
                triangles.Add(new[] { i, i + 1, n + i + 1 });
                triangles.Add(new[] { i, n + i + 1, n + i });
            }
            return new Mesh(vertices, triangles);
        }
    }
}
