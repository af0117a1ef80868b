/*
 * Finds where a curve crosses the solid faces of an element's geometry and returns the hit points,
 * handing back through the ref list the face hit at each point. Top-level solids and solids one
 * level inside geometry instances are tested in the same face-by-face way, and each point is added
 * in the same step as its face, so the two lists stay the same length and index-aligned. After the
 * search, PRO mode reorders a two-hit result by height. Callers can pair a point with its face by
 * index.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using NordeMex.Geometry;

namespace FenveRex.Extentions.Common.Openings
{
    public class FindIntersection
    {
        /// <summary>
        /// Returns each point where the curve crosses a solid face of the element; oFaces is
        /// replaced and kept index-aligned with the points.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Autodesk.Revit.DB.Element oElement, ref List<Face> oFaces, UIApplication _uiApp)
        {
            // A point is added here only together with its face in oFaces, so both lists always
            // grow in step.
            List<XYZ> oPoints = new List<XYZ>();
            // Assigning a new list to the ref parameter replaces the caller's variable rather than
            // clearing its old list, so whatever list the caller passed in is left unchanged.
            oFaces = new List<Face>();
            // Fine detail level, so faces come from the most detailed geometry.
            GeometryElement geomElem = GeometryObjectUtils.GetGeometryElement(oElement, _uiApp.Application.Create, null, true, false, ViewDetailLevel.Fine);
            // With no geometry, both lists stay empty; the PRO step sees counts of zero and empty
            // lists are returned.
            if (geomElem != null)
            {
                foreach (GeometryObject geomObj in geomElem)
                {
                    if (geomObj != null && geomObj is Solid)
                    {
                        Solid solidd = geomObj as Solid;
                        // Solids with a null face array are skipped without adding anything.
                        if (solidd != null && solidd.Faces != null)
                        {
                            FaceArrayIterator faceit = solidd.Faces.ForwardIterator();
                            while (faceit.MoveNext())
                            {
                                if (faceit.Current is Face)
                                {
                                    Face faceE = (Face)faceit.Current;
                                    IntersectionResultArray iResultArray = null;
                                    // The curve is tested against each face in turn, so a curve
                                    // that enters and leaves a solid gives one hit per crossed
                                    // face.
                                    var result = faceE.Intersect(oCurve, out iResultArray);
                                    // Only Overlap results carry intersection points; Disjoint and
                                    // other results are skipped.
                                    if (result == SetComparisonResult.Overlap)
                                    {
                                        // One face can yield several results, for example a curved
                                        // face crossed twice; each is added with the same face
                                        // object, so that face then appears more than once in
                                        // oFaces.
                                        foreach (var r in iResultArray)
                                        {
                                            if (r is IntersectionResult)
                                            {
                                                IntersectionResult iResult = (IntersectionResult)r;
                                                // Results without a point are dropped together with
                                                // their face, which keeps the index alignment.
                                                if (iResult.XYZPoint != null)
                                                {
                                                    oPoints.Add(iResult.XYZPoint);
                                                    oFaces.Add(faceE);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Instance geometry is walked one level deep; nested instances inside it are
                    // not searched.
                    if (geomObj != null && geomObj is GeometryInstance)
                    {
                        // Solids from family instances are inside GeometryInstance objects rather
                        // than at the top level.
                        var tGeomElem1 = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(geomObj);
                        // When the helper returns no geometry for the instance, that instance adds
                        // no hits.
                        if (tGeomElem1 != null)
                        {
                            foreach (GeometryObject geomObj1 in tGeomElem1)
                            {
                                // This block repeats the top-level face test; the two must stay
                                // identical so solids found directly and solids found inside
                                // instances give the same kind of hits.
                                if (geomObj1 != null && geomObj1 is Solid)
                                {
                                    Solid solidd = geomObj1 as Solid;
                                    if (solidd != null && solidd.Faces != null)
                                    {
                                        FaceArrayIterator faceit = solidd.Faces.ForwardIterator();
                                        while (faceit.MoveNext())
                                        {
                                            if (faceit.Current is Face)
                                            {
                                                Face faceE = (Face)faceit.Current;
                                                IntersectionResultArray iResultArray = null;
                                                var result = faceE.Intersect(oCurve, out iResultArray);
                                                if (result == SetComparisonResult.Overlap)
                                                {
                                                    foreach (var r in iResultArray)
                                                    {
                                                        if (r is IntersectionResult)
                                                        {
                                                            IntersectionResult iResult = (IntersectionResult)r;
                                                            if (iResult.XYZPoint != null)
                                                            {
                                                                oPoints.Add(iResult.XYZPoint);
                                                                oFaces.Add(faceE);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Any exception in the reordering is swallowed, and the lists keep the order in which
            // the hits were found.
            try
            {
                // With exactly two hits in PRO mode, the higher point goes first; the face list is
                // swapped too so each face stays paired with its point.
                if (GlobalParametersOpenings.PRO && oFaces != null && oFaces.Count == 2 && oPoints != null && oPoints.Count == 2)
                {
                    // Example: Z values 1.0 and 3.5 are swapped so index 0 holds 3.5.
                    if (oPoints[0].Z < oPoints[1].Z)
                    {
                        var tPoint = oPoints[0];
                        oPoints[0] = oPoints[1];
                        oPoints[1] = tPoint;

                        var tFace = oFaces[0];
                        oFaces[0] = oFaces[1];
                        oFaces[1] = tFace;
                    }
                }
            }
            catch { }
            // Outside the PRO two-hit case, points come in the order the geometry was enumerated:
            // by solid, then by face, then by result, with top-level solids and instance solids
            // mixed as they are met.
            return oPoints;
        }
    }
}
