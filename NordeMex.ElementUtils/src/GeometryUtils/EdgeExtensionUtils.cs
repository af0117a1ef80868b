/*
 * Turns every edge of an element's solids into curves, including solids from nested subcomponents,
 * with geometry taken under default options. A solid paired with a non-identity transform
 * contributes only its straight edges, each rebuilt from transformed endpoints; other edge types
 * from that solid are skipped. Solids with no transform or an identity transform add their curves
 * unchanged. Any exception ends the walk and returns whatever was collected so far.
 */
using System;
using System.Collections.Generic;
using NordeMex.Geometry;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils.GeometryUtils
{
    public static class EdgeExtensionUtils
    {
        public static List<Curve> GetEdgesAsCurves(Element el)
        {
            List<Curve> extr = new List<Curve>();
            try
            {
                Options geomOptions = new Options();
                List<Tuple<Transform, Solid>> solids = new List<Tuple<Transform, Solid>>();
                
                el.GetSolidsAndTransforms(ref solids, true, geomOptions);
                foreach (var solidTuple in solids)
                {
                    foreach (Face f in solidTuple.Item2.Faces)
                    {
                        foreach (EdgeArray curveArray in f.EdgeLoops)
                        {
                            foreach (Edge e in curveArray)
                            {
                                Curve curve = e.AsCurve();
                                // Example: with a translation of (0,0,5), a line edge from (0,0,0)
                                // to (1,0,0) is added as (0,0,5) to (1,0,5).
                                if (solidTuple.Item1 != null && !solidTuple.Item1.IsIdentity)
                                {
                                    if (curve is Line)
                                    {
                                        extr.Add(LineUtils.NewLineBound(solidTuple.Item1.OfPoint(curve.GetEndPoint(0)),
                                            solidTuple.Item1.OfPoint(curve.GetEndPoint(1))));
                                    }
                                }
                                else
                                {
                                    extr.Add(curve);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return extr;
        }
    }
}
