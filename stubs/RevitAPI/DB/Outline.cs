// Stand-in for Autodesk.Revit.DB.Outline (Revit API): an axis-aligned box given by two corners.
using System;

namespace Autodesk.Revit.DB
{
    public class Outline
    {
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }

        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        /// <summary>Empty when a minimum coordinate lies above the maximum one.</summary>
        public bool IsEmpty =>
            MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;

        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }
    }
}
