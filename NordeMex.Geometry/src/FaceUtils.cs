/*
 * Collects the faces of Revit elements and solids and turns their edges into points, line
 * segments, curve loops and curve arrays, and picks faces by their distance to given points. Faces
 * come from an element's Fine-detail geometry, either from top-level solids or from solids inside
 * geometry instances, and edge data comes from tessellating each edge of each edge loop in order.
 * Several methods build on others here: GetFacesOnPoint reads GetFacesAll, GetMiddlePointOfFace
 * reads GetPointsOfFaceEadges, and FindNearestFacesToLineEndPoints calls GetFaceNearestToPoint
 * twice, which uses IsFacesEqual to pass over a face. The class holds no state, and points closer
 * than 0.001 in model units count as the same point throughout.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using NordeMex.DebugUtilities;

namespace NordeMex.Geometry
{
    /** Utility control - operation Faces of Walls and else
    */
    public static class FaceUtils
    {
        /// <summary>
        /// Compare two Faces
        /// </summary>
        /// <param name="face"></param>
        /// <param name="otherFace"></param>
        /// <returns></returns>
        public static Boolean IsFacesEqual(Autodesk.Revit.DB.Face face, Autodesk.Revit.DB.Face otherFace)
        {
            // Equality is judged only by the number of edge loops and then by the first loop
            // alone; any second or later loop is never compared, so faces that differ only in
            // their inner loops count as equal. A null EdgeLoops on either face, or a different
            // loop count, gives false.
            if (face.EdgeLoops != null && otherFace.EdgeLoops != null && face.EdgeLoops.Size == otherFace.EdgeLoops.Size)
            {
                // Two faces with no edge loops at all fall through to the final false rather than
                // counting as equal.
                if (!face.EdgeLoops.IsEmpty)
                {
                    var loop = face.EdgeLoops.get_Item(0);
                    var otherLoop = otherFace.EdgeLoops.get_Item(0);
                    // The first loops must hold the same number of edges before they are
                    // compared edge by edge.
                    if (loop.Size != otherLoop.Size)
                    {
                        return false;
                    }
                    // Edges are paired by position, edge i with edge i, so the same loop listed
                    // from a different starting edge fails the comparison.
                    for (var i = 0; i < loop.Size; i++)
                    {
                        // Whether two curves match is decided entirely by CurveUtils.IsCurvesEqual
                        // on the curves the edges return.
                        if (!CurveUtils.IsCurvesEqual(loop.get_Item(i).AsCurve(), otherLoop.get_Item(i).AsCurve()))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
		/// Get all faces Instance type by Element
        /// 
        /// Get all faces of elements.
        /// The Face class is abstract; a Face returned by this method may be of one of its subclasses.
		/// </summary>
        /// <param name="oElement"></param>
        /// <returns></returns>
        public static List<Face> GetFacesAll(this Autodesk.Revit.DB.Element oElement)
		{
			var faces = new List<Face>();
            // Geometry is requested at Fine detail; the remaining arguments are passed straight to
            // GeometryObjectUtils, which decides what the returned geometry contains. A null
            // result gives an empty list.
            var gSymbol = GeometryObjectUtils.GetGeometryElement(oElement, null, true, false, ViewDetailLevel.Fine);
            if (gSymbol != null)
            {
				// Only two kinds of top-level object add faces: solids, read directly, and
				// geometry instances, expanded one level. Curves, meshes and other objects are
				// ignored, and instances nested inside instance geometry are not descended.
				foreach (GeometryObject gObj in gSymbol){
					if (gObj != null && gObj is Solid)
					{
						var solid = gObj as Solid;
						if (solid != null && solid.Faces != null)
						{
							// The FaceArray is walked with its forward iterator; null entries and
							// non-Face entries are skipped before the cast.
							var faceIte1 = solid.Faces.ForwardIterator();
							while (faceIte1.MoveNext())
							{
                                if(faceIte1.Current == null)
                                {
                                    continue;
                                }
                                if(!(faceIte1.Current is Face))
                                {
                                    continue;
                                }
								var face = faceIte1.Current as Face;
								if (face != null)
								{
									faces.Add(face);
								}
							}
						}
					}
					if (gObj != null && gObj is GeometryInstance)
					{
						// Faces here come from whatever geometry the helper returns for the
						// instance; no transform is reported back, unlike the overload with the
						// out Transform.
						var gObj2 = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(gObj);
						if (gObj2 != null)
						{
							foreach (GeometryObject gObj3 in gObj2)
							{
								if (gObj3 != null && gObj3 is Solid)
								{
									var solid2 = gObj3 as Solid;
									if (solid2 != null && solid2.Faces != null)
									{
										var faceIte2 = solid2.Faces.ForwardIterator();
										while (faceIte2.MoveNext())
										{
                                            if(faceIte2.Current== null)
                                            {
                                                continue;
                                            }
											if (!(faceIte2.Current is Face))
                                            {
                                                continue;
                                            }
											
												var face2 = faceIte2.Current as Face;
												if (face2 != null)
												{
													faces.Add(face2);
												}
											
										}
									}
								}
							}
						}
					}
				
			}
			}
			// Faces keep the order of the geometry objects and of each solid's FaceArray;
			// duplicates are not removed, and faces of separate solids are never merged.
			return faces;
		}

        /// <summary>
        /// All Faces of element
        /// </summary>
        /// <param name="oElement"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static List<Face> GetFacesAll(this Autodesk.Revit.DB.Element oElement, out Transform t)
        {
            // t stays null unless some geometry instance contributes at least one face; faces from
            // top-level solids never set it.
            t = null;
            var faces = new List<Face>();

            var gSymbol = GeometryObjectUtils.GetGeometryElement(oElement, null, true, false, ViewDetailLevel.Fine);
            if (gSymbol != null)
            {
                foreach (GeometryObject gObj in gSymbol)
                {
                    if (gObj is Solid)
                    {
                        var solid = (Solid)gObj;
                        if (solid != null && solid.Faces != null)
                        {
                            var faceIte1 = solid.Faces.ForwardIterator();
                            while (faceIte1.MoveNext())
                            {
                                if (faceIte1.Current != null && faceIte1.Current is Face)
                                {
                                    var face = (Face)faceIte1.Current;
                                    faces.Add(face);
                                }
                            }
                        }
                    }

                    if (gObj is GeometryInstance)
                    {
                        var scaleTransfom = (Transform)null;
                        // The helper fills scaleTransfom through the ref argument alongside the
                        // geometry it returns for the instance.
                        var gObj2 = GeometryObjectUtils.GetSymbolGeometryElementFromGeometryInstance(gObj, ref scaleTransfom);
                        if (gObj2 != null)
                        {
                            foreach (GeometryObject gObj3 in gObj2)
                            {
                                if (gObj3 != null && gObj3 is Solid)
                                {
                                    var solid2 = (Solid)gObj3;
                                    if (solid2 != null && solid2.Faces != null)
                                    {
                                        var faceIte2 = solid2.Faces.ForwardIterator();
                                        while (faceIte2.MoveNext())
                                        {
                                            if (faceIte2.Current != null && faceIte2.Current is Face)
                                            {
                                                var face2 = (Face)faceIte2.Current;
                                                faces.Add(face2);
                                                // t is overwritten for every face added, so with
                                                // several instances it ends as the transform of the
                                                // last instance that gave a face, while faces from
                                                // all instances and top-level solids share the one
                                                // list.
                                                t = scaleTransfom;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return faces;
        }


        /// <summary>
        /// Get all the points of EdgeArrayArray
        /// </summary>
        /// <param name="face"></param>
        public static List<XYZ> GetPointsOfFaceEadges(Face face)
        {
            // Keeps each tessellated edge point only when no point already kept lies within 0.001
            // of it, so corners shared by two edges appear once. A square whose four edges each
            // tessellate to two points yields eight points, which collapse to the four corners.
            var listXYZ = new List<XYZ>();

            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                foreach (Edge edge in edgeArray)
                {
                    var pointsOfEdge = edge.Tessellate();
                    foreach (var point in pointsOfEdge)
                    {
                        // Every new point is measured against every point kept so far, so the work
                        // grows with the square of the number of points.
                        var scPoints = listXYZ.Select(item => new
                        {
                            item,
                            distace = Math.Abs(point.DistanceTo(item))
                        }).Where(a => a.distace < 0.001).Select(a => new
                        {
                            distace = a.distace,
                            point = a.item
                        });

                        // Count() runs the query; a point is added only when no kept point is
                        // within the tolerance.
                        if (scPoints.Count() == 0)
                        {
                            listXYZ.Add(point);
                        }
                    }
                }
            }
            return listXYZ;
        }


        /// <summary>
        /// Get List of Faces
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Face> GetFacesAll(this Solid solid)
        {
            // A solid whose Faces is null yields an empty list; only Face entries of the FaceArray
            // are added.
            var faces = new List<Autodesk.Revit.DB.Face>();

            if (solid.Faces != null)
            {
                var faceItemerator = solid.Faces.ForwardIterator();
                while (faceItemerator.MoveNext())
                {
                    if (faceItemerator.Current is Autodesk.Revit.DB.Face)
                    {
                        var face = (Autodesk.Revit.DB.Face)faceItemerator.Current;
                        faces.Add(face);
                    }
                }
            }
            return faces;
        }

        /// <summary>
        /// Get CurveLoopList
        /// GET List of CurveLoop of edges of Face
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<CurveLoop> GetCurveLoopList(Document doc, Autodesk.Revit.DB.Face face)
        {
            // Chains the tessellated segments of all edges into connected runs. pPrew holds the
            // end of the last segment added, and each new segment must start there; when a segment
            // cannot join, the run so far is closed into a CurveLoop and a new run begins.
            // Segments from every edge loop of the face go through one chain.
            var listCurveLoop = new List<CurveLoop>();
            var curves = new List<Curve>();
            var app = doc.Application.Create;
            XYZ pPrew = null;
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                foreach (Autodesk.Revit.DB.Edge edge in edgeArray)
                {
                    // Tessellate gives the points along the edge in its own direction; the check
                    // that follows may flip them so the chain can continue from pPrew.
                    var points = edge.Tessellate().ToList();
                    // An edge tessellated against the chain direction is read from its far end.
                    if (pPrew != null && points.Count > 1 && pPrew.DistanceTo(points[0]) >= 0.001 && pPrew.DistanceTo(points[points.Count - 1]) < 0.001)
                    {
                        points.Reverse();
                    }
                    var i = 0;
                    // Each pass looks at the segment from points[i] to points[i + 1]; i advances
                    // only when that segment has been added.
                    while (i < points.Count - 1)
                    {
                        XYZ ps = null;
                        XYZ pe = null;
                        if (pPrew == null)
                        {
                            // With no open run, the segment is taken as it stands and its second
                            // point becomes the join point.
                            ps = points[i].CloneXYZ();
                            pe = points[i + 1].CloneXYZ();
                            pPrew = points[i + 1].CloneXYZ();
                        }
                        else if (pPrew.DistanceTo(points[i]) < 0.001)
                        {
                            // The segment starts where the previous one ended, so it is added in
                            // its own direction.
                            ps = points[i].CloneXYZ();
                            pe = points[i + 1].CloneXYZ();
                            pPrew = points[i + 1].CloneXYZ();
                        }
                        else if (pPrew.DistanceTo(points[i + 1]) < 0.001)
                        {
                            // Only the far point touches the chain, so the segment is added
                            // reversed, from points[i + 1] to points[i], and the join point moves
                            // to points[i].
                            ps = points[i + 1].CloneXYZ();
                            pe = points[i].CloneXYZ();
                            pPrew = points[i].CloneXYZ();
                        }
                        else
                        {
                            // Neither point joins the chain: the collected curves become one
                            // CurveLoop and the run restarts. The continue leaves i unchanged, so
                            // the same segment then opens the new run through the pPrew == null
                            // branch. Two squares drawn apart therefore give two loops.
                            var crLoop = CurveLoop.Create(curves);

                            listCurveLoop.Add(crLoop);
                            pPrew = null;
                            curves = new List<Curve>();
                            continue;
                        }
                        var l = LineUtils.NewLineBound(ps, pe);
                        curves.Add(l);
                        i++;
                    }
                }
            }
            // Curves still open after the last edge form the final loop, so the list always ends
            // with the run in progress when the edges ran out.
            var crLoopL = CurveLoop.Create(curves);
            listCurveLoop.Add(crLoopL);
            return listCurveLoop;
        }


        /// <summary>
        /// Get CurveLoopList reversed
        /// GET List of CurveLoop of edges of Face
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, Autodesk.Revit.DB.Face face)
        {
            var allLines = new List<Line>();

            // Calls the overload below with a list of its own and drops the lines that overload
            // passes back.
            return GetCurveLoopListWithReverse(doc, face, ref allLines);
        }

        /// <summary>
        /// GetCurveLoopListWithReverse
        /// GET List of CurveLoop of edges of Face
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="face"></param>
        /// <param name="lines"></param>
        /// <returns></returns>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, Autodesk.Revit.DB.Face face, ref List<Line> lines)
        {
            // The face is first broken into straight segments, one per pair of consecutive
            // tessellation points.
            var allLines = GetLinesTessellated(doc.Application, face);
            // The caller's list is replaced by the tessellated lines before CurveArrayUtils runs,
            // so lines refers to the same list that is passed as allLines.
            lines = allLines;
            // CurveArrayUtils builds the loops and receives lines by ref, so after return lines
            // holds whatever that method leaves in it.
            return CurveArrayUtils.GetCurveLoopListWithReverse(doc, allLines, ref lines);
        }


        /// <summary>
        /// Get All Lines of Face
        /// </summary>
        /// <param name="application"></param>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<Line> GetLinesTessellated(Autodesk.Revit.ApplicationServices.Application application, Autodesk.Revit.DB.Face face)
        {
            // An edge tessellated to n points gives n - 1 lines, joined as Tessellate orders them;
            // lines are neither reordered, reversed nor deduplicated, so an edge shared by two of
            // the face's loops adds its segments twice.
            var listLines = new List<Line>();
            var app = application.Create;

            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                foreach (Autodesk.Revit.DB.Edge edge in edgeArray)
                {

                    var points = edge.Tessellate().ToList();

                    for (var j = 0; j < points.Count - 1; j++)
                    {
                        var line = LineUtils.NewLineBound(points[j], points[j + 1]);
                        listLines.Add(line);
                    }
                }
            }
            return listLines;
        }


        /// <summary>
        /// Get Curve Array
        /// GET List of Lines of Faces edges
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="face"></param>
        /// <returns></returns>
        public static CurveArray GetCurveArray(Document doc, Autodesk.Revit.DB.Face face)
        {
            var app = doc.Application.Create;
            // Builds the same segments as GetLinesTessellated, but from cloned points and into a
            // CurveArray from the document's application creator.
            var curves = app.NewCurveArray();
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                foreach (Autodesk.Revit.DB.Edge edge in edgeArray)
                {
                    var points = edge.Tessellate().ToList();
                    for (var i = 0; i < points.Count - 1; i++)
                    {
                        XYZ ps = null;
                        XYZ pe = null;
                        ps = points[i].CloneXYZ();
                        pe = points[i + 1].CloneXYZ();
                        var p = points[i + 1].CloneXYZ();
                        // Each line runs from points[i] to points[i + 1] in the edge's
                        // tessellation order.
                        var line = LineUtils.NewLineBound(ps, pe);
                        curves.Append(line);
                    }
                }
            }
            return curves;
        }


        /// <summary>
        /// Method Get Lines of Faces
        /// </summary>
        /// <param name="application"></param>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Curve> GetLinesCurvesFromFace(Autodesk.Revit.ApplicationServices.Application application, Autodesk.Revit.DB.Face face)
        {
            // Unlike the tessellating methods, each edge is returned as its own curve from
            // AsCurve, so arcs and splines keep their shape instead of becoming straight segments.
            var listCurves = new List<Curve>();

            var app = application.Create;
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                foreach (Autodesk.Revit.DB.Edge edge in edgeArray)
                {
                    var crv = edge.AsCurve();
                    listCurves.Add(crv);
                }
            }
            return listCurves;
        }


        /// <summary>
        /// Get area of the faces
        /// </summary>
        /// <param name="faces"></param>
        /// <returns></returns>
        public static double GetFacesArea(List<Face> faces)
        {
            // Sums Face.Area over the list; a face whose Area throws is skipped without notice,
            // and an empty list gives 0. A null list throws from the foreach.
            var sum = 0.0;
            foreach (var face in faces)
            {
                try
                {
                    sum += face.Area;
                }
                catch { }
            }
            return sum;
        }


        /// <summary>
        /// METHOD GET DATA OF THE FACES
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="element"></param>
        /// <param name="points"></param>
        /// <param name="faces"></param>
        public static void GetFacesData(Curve curve, Element element, ref List<XYZ> points, ref List<Face> faces)
        {
            var app = element.Document.Application;
            // points is replaced by what the intersection helper returns, so any list passed in is
            // discarded; faces is passed on by ref and may be refilled by that helper.
            points = IntersectionUtils.FindIntersectionsMethod(curve, element, ref faces, app);
        }

        /// <summary>
        /// GetFacesDataBottom
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="element"></param>
        /// <param name="points"></param>
        /// <param name="faces"></param>
        public static void GetFacesDataBottom(Curve curve, Element element, ref List<XYZ> points, ref List<Face> faces)
        {
            List<XYZ> points1 = null;
            List<Face> faces2 = null;
            GetFacesData(curve, element, ref points1, ref faces2);

            foreach (var point in points1)
            {
            }
        }


        /// <summary>
        /// Get all faces of geometry instance type
        /// </summary>
        /// <param name="oElement"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Face> GetFacesInstanceAll(Autodesk.Revit.DB.Element oElement)
        {
            // Only geometry instances contribute, and their faces are taken from SymbolGeometry,
            // the symbol's own geometry, with no instance transform applied; top-level solids of
            // the element are skipped.
            var faces = new List<Autodesk.Revit.DB.Face>();

            var gSymbol = GeometryObjectUtils.GetGeometryElement(oElement, null, true, false, ViewDetailLevel.Fine);
            if (gSymbol != null && gSymbol != null)
            {
                foreach (GeometryObject gObj in gSymbol)
                {

                    if (gObj != null && gObj is GeometryInstance)
                    {
                        var geomInst = gObj as GeometryInstance;
                        var gObj2 = geomInst.SymbolGeometry;
                        if (gObj2 != null)
                        {
                            foreach (GeometryObject gObj3 in gObj2)
                            {
                                if (gObj3 != null && gObj3 is Solid)
                                {
                                    var solid2 = gObj3 as Solid;
                                    if (solid2 != null && solid2.Faces != null)
                                    {
                                        var faceIte2 = solid2.Faces.ForwardIterator();
                                        while (faceIte2.MoveNext())
                                        {
                                            // Every Face entry of each solid's FaceArray is added
                                            // in iterator order.
                                            if (faceIte2.Current is Autodesk.Revit.DB.Face)
                                            {
                                                var face2 = faceIte2.Current as Autodesk.Revit.DB.Face;
                                                faces.Add(face2);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                }
            }
            return faces;
        }

        /// <summary>
        /// FIND FACES NEAREST TO POINT
        /// </summary>
        /// <param name="Wall"></param>
        /// <param name="oInsertionPoint"></param>
        /// <param name="roomPoint"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Face GetFaceNearest2Point(Autodesk.Revit.DB.Element Wall, ref XYZ oInsertionPoint, Autodesk.Revit.DB.XYZ roomPoint, Autodesk.Revit.DB.XYZ vector)
        {
            try
            {
                Autodesk.Revit.DB.Face nearestFace = null;

                LineUtils.NewLineUnbound(new Autodesk.Revit.DB.XYZ(oInsertionPoint.X, oInsertionPoint.Y, oInsertionPoint.Z), vector);
                List<Autodesk.Revit.DB.Face> faceAll = null;
                List<Autodesk.Revit.DB.XYZ> points = null;

                var distOld = double.MaxValue;
                // points is null at this stage, so reading Count throws; the catch turns this into
                // a null result.
                for (var k = 0; k <= points.Count - 1; k++)
                {

                    var dist = roomPoint.DistanceTo(points[k]);

                    if (dist < distOld)
                    {
                        distOld = dist;
                        oInsertionPoint = points[k];
                        nearestFace = faceAll[k];
                    }
                }

                return nearestFace;
            }
            catch { }
            // On the exception path the caller's oInsertionPoint keeps the value it had, and null
            // is returned.
            return null;
        }


        /// <summary>
        /// Get middle point of face, 
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static XYZ GetMiddlePointOfFace(Autodesk.Revit.DB.Face face)

        {
            try
            {
                // Returns the result of PointUtils.GetMiddlePoint for two points: the first point
                // collected from the edges and the collected point farthest from it. For a
                // rectangle with corners (0,0,0) and (4,2,0) collected first and last, those two
                // points are (0,0,0) and (4,2,0).
                var listOfPoints = GetPointsOfFaceEadges(face);

                // A face with no edges gives an empty point list, so this index throws; the catch
                // logs it and null is returned.
                var pPrew = listOfPoints[0];
                var byDistance = listOfPoints.Select(item => new
                {
                    item,
                    dist = pPrew.DistanceTo(item),
                })
                    .OrderByDescending(a => a.dist)
                    .Select(a => a.item);
                // The sort is stable, so among points at the same greatest distance the one
                // collected first is taken.
                var pTo = byDistance.FirstOrDefault();
                return PointUtils.GetMiddlePoint(pPrew, pTo);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMiddlePointOfFace(Face face)  ", ex);
            }
            return null;
        }



        /// <summary>
        /// FindFace intersecting on point
        /// Get List of the faces of ELement Intersecting on the point
        /// </summary>
        /// <param name="element"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static List<Face> GetFacesOnPoint(Element element, XYZ point)
        {
            try
            {
                var listFacesOnPoint = new List<Face>();
                // Uses the Element overload of GetFacesAll without a transform, so faces from all
                // top-level solids and expanded instances are tested.
                var listOfALLFaces = GetFacesAll(element);

                foreach (var face in listOfALLFaces)
                {
                    try
                    {
                        // A face is kept when the point ProjectionUtils returns for it lies within
                        // 0.001 of the input point; a face whose projection throws is skipped and
                        // the others are still tested.
                        var p = ProjectionUtils.GetPointProjected(face, point);

                        if (point.DistanceTo(p) < 0.001)
                        {
                            listFacesOnPoint.Add(face);
                        }
                    }
                    catch { }
                }
                return listFacesOnPoint;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFacesOnPoint(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// FindFace intersecting on point
        /// Get List of the faces of List of Faces Intersecting on the point
        /// </summary>
        /// <param name="faces"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static List<Face> GetFacesOnPoint(List<Face> faces, XYZ point)
        {
            try
            {
                // Same test as the Element overload but on a given list; a null list throws in the
                // foreach, which the outer catch logs before returning null.
                var listFacesOnPoint = new List<Face>();

                foreach (var face in faces)
                {
                    try
                    {
                        var p = ProjectionUtils.GetPointProjected(face, point);

                        if (point.DistanceTo(p) < 0.001)
                        {
                            listFacesOnPoint.Add(face);
                        }
                    }
                    catch { }
                }
                return listFacesOnPoint;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFacesOnPoint(List<Face> faces, XYZ point)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Get List Edges, Edge Loops
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<Edge> GetEdges(Face face)
        {
            try
            {
                // Flattens the face's edge loops into one list, loop by loop and edge by edge; any
                // exception is logged and null is returned instead of a partial list.
                var listFaceEdges = new List<Edge>();

                foreach (EdgeArray edgeArray in face.EdgeLoops)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        listFaceEdges.Add(edge);
                    }
                }
                return listFaceEdges;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetEdges(Face face)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Get List Edges, Edge Loops
        /// </summary>
        /// <param name="faces"></param>
        /// <returns></returns>
        public static List<Edge> GetEdges(List<Face> faces)
        {
            try
            {
                // Edges are appended face by face, so an edge that bounds two of the given faces
                // is listed once for each of them.
                var listFaceEdges = new List<Edge>();
                foreach (var face in faces)
                {
                    foreach (EdgeArray edgeArray in face.EdgeLoops)
                    {
                        foreach (Edge edge in edgeArray)
                        {
                            listFaceEdges.Add(edge);
                        }
                    }
                }
                return listFaceEdges;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetEdges(List<Face> faces)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Get two faces nearest to Line's Start and End Point
        /// </summary>
        /// <param name="oLine"></param>
        /// <param name="intersectingFaces"></param>
        /// <returns></returns>
        public static List<Tuple<Face, XYZ>> FindNearestFacesToLineEndPoints(Line oLine, List<Tuple<Face, XYZ>> intersectingFaces)
        {
            // The result holds either two entries, the face nearest end point 0 and then the face
            // nearest end point 1, or none when either search finds nothing.
            var facesNearestToPoint = new List<Tuple<Face, XYZ>>();

            var facePointStart = FaceUtils.GetFaceNearestToPoint(LineUtils.GetEndPoint(oLine, 0), intersectingFaces);
            if (facePointStart != null)
            {
                // The second search passes over any face IsFacesEqual matches to the first face,
                // so both entries cannot name that face.
                var facePointEnd = FaceUtils.GetFaceNearestToPoint(LineUtils.GetEndPoint(oLine, 1), intersectingFaces, facePointStart.Item1);
                if (facePointEnd != null)
                {
                    facesNearestToPoint.Add(facePointStart);
                    facesNearestToPoint.Add(facePointEnd);
                }
            }
            return facesNearestToPoint;

        }

        /// <summary>
        /// Find the nearest face to the point
        /// </summary>
        /// <param name="point"></param>
        /// <param name="facesWithIntersectionPoints"></param>
        /// <param name="ommitFace"></param>
        /// <returns></returns>
        public static Tuple<Face, XYZ> GetFaceNearestToPoint(XYZ point, List<Tuple<Face, XYZ>> facesWithIntersectionPoints, Face ommitFace = null)
        {
            // Picks the entry whose stored point is closest to the given point; the strict < keeps
            // the earlier entry on a tie, and an empty list gives null.
            Tuple<Face, XYZ> facePoint = null;
            var distance = double.MaxValue;

            foreach (var fp in facesWithIntersectionPoints)
            {
                var dist = fp.Item2.DistanceTo(point);

                if (dist < distance)
                {
                    // An omitted face is tested only after it beats the current distance, and it
                    // does not lower that distance. With A at 2, omitted B at 1 and C at 3, A is
                    // returned: B is passed over and C is not closer than 2.
                    if (ommitFace == null || !IsFacesEqual(ommitFace, fp.Item1))
                    {
                        facePoint = fp;
                        distance = dist;
                    }
                }
            }
            return facePoint;

        }


        /// <summary>
        /// GetSymbolGeometryFirstFaceReference
        /// </summary>
        /// <param name="el"></param>
        /// <param name="appCreate"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Reference GetSymbolGeometryFirstFaceReference(Autodesk.Revit.DB.Element el, Autodesk.Revit.Creation.Application appCreate)
        {

            // faceRef stays null unless some geometry instance holds a solid with at least one
            // face.
            Autodesk.Revit.DB.Reference faceRef = null;
            var geomElem = GeometryObjectUtils.GetGeometryElement(el, appCreate, null, true, true, ViewDetailLevel.Fine);

            var curves = new CurveArray();
            var lines = new List<Line>();
            // Only geometry instances are read, and their SymbolGeometry supplies the solids; no
            // instance transform is applied.
            foreach (GeometryObject geomObj in geomElem)
            {
                // Only GeometryInstance objects are read; other top-level objects are skipped.
                var geomInst = geomObj as GeometryInstance;
                if (geomInst == null)
                {
                    continue;
                }
                var gSymbol = geomInst.SymbolGeometry;
                var geomElem2 = gSymbol as GeometryElement;
                foreach (GeometryObject geomObj2 in geomElem2)
                {
                    var solid = geomObj2 as Solid;
                    if (solid == null || solid.Faces == null || solid.Faces.Size == 0)
                    {
                        continue;
                    }
                    // The first face of the solid's FaceArray supplies the reference.
                    var currFace = solid.Faces.get_Item(0);
                    faceRef = currFace.Reference;
                    //STOP INSIDE THE LOOP
                    break;
                }
            }
            // The break leaves only the inner loop, so each later instance with a qualifying solid
            // replaces faceRef; the reference returned comes from the last such instance in the
            // geometry.
            return faceRef;
        }

    }
}
