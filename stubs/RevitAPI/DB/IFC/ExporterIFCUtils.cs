// Stand-in for Autodesk.Revit.DB.IFC.ExporterIFCUtils (Revit API): the area of planar curve loops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        /// <summary>Area of the largest loop less the others (holes).</summary>
        public static double ComputeAreaOfCurveLoops(IList<CurveLoop> curveLoops)
        {
            if (curveLoops == null || curveLoops.Count == 0)
                return 0;
            XYZ normal = curveLoops[0].GetPlane().Normal;
            List<double> areas = curveLoops.Select(l => Math.Abs(GeometryMath.SignedArea(GeometryMath.LoopPoints(l), normal)))
                .OrderByDescending(a => a).ToList();
            return areas[0] - areas.Skip(1).Sum();
        }
    }
}
