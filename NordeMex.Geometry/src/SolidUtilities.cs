/*
 * Collects Revit solids, faces and edges from elements and builds new extruded solids. Element
 * geometry is read with fine detail and walked one level deep: solids at the top level are taken
 * directly, and solids inside each geometry instance are taken from that instance's geometry.
 * GetSolids(GeometryElement) is the shared walker behind the instance and element entry points.
 * Most methods catch exceptions and return null or a partly filled list rather than throwing.
 * GetEadgesLinesAll and GetSolidsAndTransforms have no catch.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.DebugUtilities;

namespace NordeMex.Geometry
{
	public static class SolidUtilities
	{
		/// <summary>
		/// Reads the family's geometry with fine detail and hidden objects included, then moves it
		/// by the instance transform so the solids sit where the instance is placed in the model.
		/// Returns null for a null instance or when any step throws.
		/// </summary>
		public static List<Solid> GetOriginalGeometryForFamilyInstance(FamilyInstance inst)
		{
            try {
                if (inst != null) {
                    Options oOption = new Options();
                    oOption.DetailLevel = ViewDetailLevel.Fine;
                    oOption.IncludeNonVisibleObjects = true;
                    GeometryElement ge = inst.GetOriginalGeometry(oOption);
                    // GetTransformed returns a new element, which is kept so that the solids
                    // returned below are in the instance's model position.
                    ge = ge.GetTransformed(inst.GetTransform());
                    return GetSolids(ge);
                }
            } catch {
            }
            return null;
        }

        /// <summary>
        /// Extension entry point: fetches the element's fine-detail geometry through
        /// GeometryObjectUtils and hands it to the private walker below.
        /// </summary>
        public static List<Solid> GetSolids(this Element oElement) {
            List<Solid> solids = new List<Solid>();
            GeometryElement ge = GeometryObjectUtils.GetGeometryElement(oElement, null, true, false, ViewDetailLevel.Fine);
            return GetSolids(ge);
        }

        /// <summary>
        /// Takes solids at the top level plus solids one level inside each GeometryInstance; deeper
        /// nesting is not visited. An exception stops the walk but keeps the solids already found,
        /// so the result may be partial and is never null.
        /// </summary>
        private static List<Solid> GetSolids(GeometryElement oGeometry) {
            List<Solid> solids = new List<Solid>();
            try {
                if (oGeometry != null) {
                    foreach (GeometryObject geomObj in oGeometry) {
                        if (geomObj != null && geomObj is Solid) {
                            solids.Add(geomObj as Solid);
                        }
                        //it's a geometry instance                        
                        if (geomObj != null && geomObj is GeometryInstance) {
                            GeometryElement oGeometryElement = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(geomObj);
                            if (oGeometryElement != null) {
                                foreach (GeometryObject g in oGeometryElement) {
                                    if (g != null && g is Solid) {
                                        Solid solid = g as Solid;
                                        if (solid != null) {
                                            solids.Add(solid);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch {
            }
            return solids;
        }

        /// <summary>
        /// The curves are grouped into loops by CurveArrayUtils, then extruded along +Z by
        /// extrusionDist, in the Revit API's internal length units. Failures are logged and give
        /// null.
        /// </summary>
        public static Solid CreateSolidByExtrusionGeometry(Application application, List<Curve> curvesList, double extrusionDist) {
			try
			{
				List<CurveLoop> cll = CurveArrayUtils.GetCurveLoopList(application, curvesList);
				return GeometryCreationUtilities.CreateExtrusionGeometry(cll, XYZ.BasisZ, extrusionDist);
			}
            catch (Exception ex) {
                #region Debug
                DebugUtils.WriteLine(" CreateSolidByExtrusionGeometry  ", ex);
                #endregion
            }
            return null;
		}

		/// <summary>
		/// Null faces are skipped. A null solid or an error gives an empty list, never null.
		/// </summary>
		public static List<Face> GetSolidFaces(Solid solid)
		{
			List<Face> results = new List<Face>();
			try
			{
				if (solid != null)
				{
					foreach (Face face in solid.Faces)
                    {
						if (face != null)
						{
							results.Add(face);
						}
					}
				}
				return results;
			}
            catch (Exception ex) {
                #region Debug
                DebugUtils.WriteLine("  GetSolidFaces(Solid solid)  ", ex);
                #endregion
            }
            return results;
		}

		/// <summary>
		/// Builds one bound line per solid edge, for solids at the top level and one instance level
		/// down. Each line runs between the first two tessellation points, so a straight edge gives
		/// its full length, while a curved edge gives only its first segment. Exceptions propagate
		/// to the caller.
		/// </summary>
		public static List<Line> GetEadgesLinesAll(UIApplication uiApp, Element element)
		{
			List<Line> oLines = new List<Line>();
			GeometryElement geometry = GeometryObjectUtils.GetGeometryElement(element, uiApp.Application.Create, null, true, false, ViewDetailLevel.Fine);
			if (geometry != null)
			{
				foreach (GeometryObject obj in geometry)
				{
					if (obj != null && obj is Solid)
					{
						Solid oSolid = obj as Solid;
						if (oSolid != null && oSolid.Edges != null)
						{
							EdgeArrayIterator it = oSolid.Edges.ForwardIterator();
							while (it.MoveNext())
							{
								if (it.Current is Edge)
								{
									Edge oEdge = it.Current as Edge;
									IList<XYZ> oPoints = oEdge.Tessellate();
									Line oLineBound = LineUtils.NewLine(oPoints.ElementAt<XYZ>(0), oPoints.ElementAt<XYZ>(1), true);
									oLines.Add(oLineBound);
								}
							}
						}
					}
                    // Instance geometry is handled separately so that solids nested in family
                    // instances also contribute edges.
                    if (obj != null && (obj as GeometryInstance) != null)
                    {
                        GeometryElement oGeometryElement = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(obj);             
                        if (oGeometryElement != null)
                        {
                            foreach (GeometryObject oGeomObj in oGeometryElement)
                            {
                                if (oGeomObj != null && oGeomObj is Solid)
                                {
                                    Solid oSolid = oGeomObj as Solid;
                                    if (oSolid.Edges != null)
                                    {
                                        EdgeArrayIterator it = oSolid.Edges.ForwardIterator();
                                        while (it.MoveNext())
                                        {
                                            if (it.Current is Edge)
                                            {
                                                Edge oEdge = it.Current as Edge;
                                                IList<XYZ> oPoints = oEdge.Tessellate();
                                                Line oLineBound = LineUtils.NewLine(oPoints.ElementAt<XYZ>(0), oPoints.ElementAt<XYZ>(1), true);
                                                oLines.Add(oLineBound);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } 
				}
			}
			return oLines;
		}

		/// <summary>
		/// Delegates to EdgeUtils. A null solid or an error yields an empty list.
		/// </summary>
		public static List<Edge> GetSolidEdges(Solid solid)
		{
			List<Edge> results = new List<Edge>();
			try
			{
				if (solid != null)
				{
					return EdgeUtils.GetEgdesFromEdgeArray(solid.Edges);
				}
				return results;
			}
            catch (Exception ex)
            {
                #region Debug
                DebugUtils.WriteLine("  GetSolidFaces(Solid solid)  ", ex);
                #endregion
            }
			return results;
		}
        /// <summary>
        /// The profile is a full circle of the given radius in a plane parallel to XY, made from
        /// two half-arcs (0 to π and π to 2π). A single closed arc cannot form the loop, so two
        /// halves are used. Example: centerPoint (1,2,5), elevation 10, offset 0.5 and useElevation
        /// true put the circle's center at (1,2,10.5). With useElevation false it is at (1,2,5.5).
        /// The profile is extruded by height along directionVector, or +Z when that is null, while
        /// the circle stays in the XY plane.
        /// </summary>
        public static Autodesk.Revit.DB.Solid CreateCylinder(Document doc, XYZ centerPoint, double height, double elevation, double radius, XYZ directionVector = null, bool useElevation = true, double offset = 0)
        {
            try
            {
                CurveLoop curveLoop = new CurveLoop();
                XYZ p = new XYZ(centerPoint.X, centerPoint.Y, (useElevation ? elevation : centerPoint.Z) + offset);
                Autodesk.Revit.DB.Arc oArcStart = CurveUtils.NewArc(p, radius, 0, Math.PI,
                    XYZ.BasisX, XYZ.BasisY);
                Autodesk.Revit.DB.Arc oArcEnd = CurveUtils.NewArc(p, radius, Math.PI, 2 * Math.PI,
                    XYZ.BasisX, XYZ.BasisY);
                curveLoop.Append(oArcStart);
                curveLoop.Append(oArcEnd);
                List<CurveLoop> curveLoops = new List<CurveLoop>();
                curveLoops.Add(curveLoop);
                return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, directionVector != null ? directionVector : XYZ.BasisZ, height);
            }
            catch (Exception ex) {
                #region Debug
               DebugUtils.WriteLine("public static void CreateCylinder(Document doc, XYZ centerPoint, double height, double elevation)", ex);
                #endregion
            }
            return null;       
        }

        /// <summary>
        /// Pairs each solid with the transform needed to place it. Direct solids get Identity.
        /// Solids from GetSymbolGeometry are in the family's own coordinates, so they are paired
        /// with the instance transform. Only one nesting level is read. When opt is supplied it is
        /// used as given; otherwise fine detail with references computed is used.
        /// </summary>
        public static List<Tuple<Transform, Solid>> GetSolidsAndTransforms(Element oElement, Options opt = null) {
            List<Tuple<Transform, Solid>> solids = new List<Tuple<Transform, Solid>>();
            if (opt == null) {
                // ComputeReferences is set so that the returned solids carry references that
                // callers can use.
                opt = oElement.Document.Application.Create.NewGeometryOptions();
                opt.ComputeReferences = true;
                opt.DetailLevel = ViewDetailLevel.Fine;
            }
            GeometryElement geomElement = oElement.get_Geometry(opt);

            if (geomElement != null) {
                foreach (GeometryObject geomObj in geomElement) {
                    // direct geometry
                    if (geomObj is Solid) {
                        solids.Add(new Tuple<Transform, Solid>(Transform.Identity,geomObj as Solid));
                    }
                    // instance geometry
                    if (geomObj is GeometryInstance) {
                        GeometryInstance geomInst = (GeometryInstance)geomObj;
                        GeometryElement instgeom = geomInst.GetSymbolGeometry();
                        if (instgeom != null) {
                            foreach (GeometryObject obj in instgeom) {
                                if (obj is Solid) {
                                    Solid solid = (Solid)obj;
                                    solids.Add(new Tuple<Transform, Solid>(geomInst.Transform, solid));
                                }
                            }
                        }
                    }
                }
            }
            return solids;
        }
    }
}
