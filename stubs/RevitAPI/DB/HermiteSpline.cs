// Stand-in for Autodesk.Revit.DB.HermiteSpline: a spline through its control points; each piece is
// a cubic Hermite curve whose tangents come from the neighbouring points (Catmull-Rom). The raw
// parameter runs from 0 to the number of pieces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HermiteSpline : Curve
    {
        private const int SamplesPerPiece = 16;

        private HermiteSpline(IList<XYZ> controlPoints, bool periodic)
        {
            ControlPoints = controlPoints.ToList();
            IsPeriodic = periodic;
            StartParameter = 0;
            EndParameter = Pieces;
        }

        public IList<XYZ> ControlPoints { get; }

        public bool IsPeriodic { get; }

        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic)
        {
            if (controlPoints == null || controlPoints.Count < 2)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A Hermite spline needs at least two control points.");
            return new HermiteSpline(controlPoints, periodic);
        }

        public override double Length
        {
            get
            {
                var points = Tessellate();
                double length = 0;
                for (int i = 1; i < points.Count; i++)
                    length += points[i - 1].DistanceTo(points[i]);
                return length;
            }
        }

        public override IList<XYZ> Tessellate()
        {
            int count = Pieces * SamplesPerPiece;
            var points = new List<XYZ>();
            for (int i = 0; i <= count; i++)
                points.Add(PointAt(StartParameter + (EndParameter - StartParameter) * i / count));
            return points;
        }

        public override Curve CreateTransformed(Transform transform)
        {
            var copy = new HermiteSpline(ControlPoints.Select(transform.OfPoint).ToList(), IsPeriodic);
            copy.MakeBound(StartParameter, EndParameter);
            return copy;
        }

        internal override XYZ PointAt(double parameter)
        {
            int piece = Math.Max(0, Math.Min(Pieces - 1, (int)Math.Floor(parameter)));
            double t = parameter - piece;
            XYZ p0 = Point(piece), p1 = Point(piece + 1);
            XYZ m0 = (Point(piece + 1) - Point(piece - 1)) * 0.5;
            XYZ m1 = (Point(piece + 2) - Point(piece)) * 0.5;
            double t2 = t * t, t3 = t2 * t;
            return p0 * (2 * t3 - 3 * t2 + 1) + m0 * (t3 - 2 * t2 + t) + p1 * (-2 * t3 + 3 * t2) + m1 * (t3 - t2);
        }

        internal override double NearestParameter(XYZ point)
        {
            int count = Pieces * SamplesPerPiece * 4;
            double best = StartParameter, bestDistance = double.MaxValue;
            for (int i = 0; i <= count; i++)
            {
                double t = StartParameter + (EndParameter - StartParameter) * i / count;
                double distance = PointAt(t).DistanceTo(point);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = t;
                }
            }
            return best;
        }

        private int Pieces
        {
            get { return IsPeriodic ? ControlPoints.Count : ControlPoints.Count - 1; }
        }

        // A control point by index: wrapped round for a periodic spline, else held at the ends.
        private XYZ Point(int index)
        {
            int n = ControlPoints.Count;
            if (IsPeriodic)
                return ControlPoints[((index % n) + n) % n];
            return ControlPoints[Math.Max(0, Math.Min(n - 1, index))];
        }
    }
}
