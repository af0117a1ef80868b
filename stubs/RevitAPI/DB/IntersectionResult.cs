// Stand-in for Autodesk.Revit.DB.IntersectionResult (Revit API): a point found by projection or intersection.
namespace Autodesk.Revit.DB
{
    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public UV UVPoint { get; internal set; }
        /// <summary>Raw parameter on the curve (projections and curve intersections).</summary>
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }
}
