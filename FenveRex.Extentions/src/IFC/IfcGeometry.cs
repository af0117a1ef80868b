/*
 * Works out a cross-section and an axis segment from the solid faces of a family instance or
 * family symbol, so that a duct or pipe can be recognised or matched against it. Entry points pick
 * a routine by face count. Four faces with two cylindrical go to the cylinder-based round routine,
 * and four planar faces or six faces go to the rectangular routine. Any other count goes to the
 * edge-based round routine. Each routine turns face edges into point pairs, picks an axis edge and
 * builds two opposite end planes through that edge's endpoints. It groups edge points lying on
 * those planes in a PlaneData and uses its midpoints as the location segment. GetInsertElementData
 * can then subtract insulation and round the dimensions, and every failure is logged or swallowed
 * so callers get null or Shape.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.UnitUtilities;
using NordeMex.Utilities;
using Microsoft.VisualBasic;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.IFC
{
	public class IfcGeometry
	{
		/// <summary>
		/// Returns null when the element is not a FamilyInstance of the requested category, or when
		/// any step throws; thrown exceptions are written to the debug log and not rethrown.
		/// </summary>
		public static InsertElementData GetInsertElementData(Element element, BuiltInCategory category, bool recalculateThickness = false)
		{
			FamilyInstance familyInstance = element as FamilyInstance;
			try
			{
				// Categories are compared by integer id; an instance with no category throws here
				// and ends in the catch.
				if (familyInstance != null && familyInstance.Category.Id.IntegerValue == (int)category)
				{
					InsertElementData result = null;
					List<Face> facesAll = FaceUtils.GetFacesAll(familyInstance);
					// With four faces, result stays null unless exactly two are cylindrical
					// (round) or all four are planar (rectangular); the two tests cannot both
					// pass.
					if (facesAll.Count == 4)
					{
						IEnumerable<Face> cylindricalFace = from item in facesAll
							let cil = item as CylindricalFace
							where cil != null
							select item;
						if (cylindricalFace.Count<Face>() == 2)
						{
							result = IfcGeometry.GetShape_Round_Revit(familyInstance, facesAll);
						}
						IEnumerable<Face> rectangularFace = from item in facesAll
							let pf = item as PlanarFace
							where pf != null
							select item;
						if (rectangularFace.Count<Face>() == 4)
						{
							result = IfcGeometry.GetShape_Rectangular(familyInstance, facesAll);
						}
					}
					else if (facesAll.Count == 6)
					{
						// Six faces are read as a box, with four sides plus two end caps.
						result = IfcGeometry.GetShape_Rectangular(familyInstance, facesAll);
					}
					else
					{
						// The edge-based round routine returns null unless the straight edges have
						// exactly two distinct lengths.
						result = IfcGeometry.GetShape_Round(familyInstance, facesAll);
					}
					// CorrectThickness reads result's fields, so a null result here throws and the
					// catch turns it into a null return.
					if (recalculateThickness)
					{
						IfcGeometry.CorrectThickness(ref result, element.Document);
					}
					return result;
				}
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", new object[] {
					ex
				});
			}
			return null;
		}
		/// <summary>
		/// Applies the same face-count dispatch to a symbol but keeps only the shape; a null
		/// symbol, no faces, a null routine result or any exception gives Shape.None, and
		/// exceptions are discarded without logging.
		/// </summary>
		public static Common.StorageClasses.Shape GetShapeForFamilySymbol(FamilySymbol familySymbol)
		{
			if (familySymbol != null)
			{
				try
				{
					List<Face> facesAll = FaceUtils.GetFacesAll(familySymbol);
					if (facesAll != null && facesAll.Count > 0)
					{
						InsertElementData insertElementData = null;
						if (facesAll.Count == 4)
						{
							IEnumerable<Face> cylindricalFace = from item in facesAll
								let cil = item as CylindricalFace
								where cil != null
								select item;
							if (cylindricalFace.Count<Face>() == 2)
							{
								insertElementData = IfcGeometry.GetShape_Round_Revit(familySymbol, facesAll);
							}
							IEnumerable<Face> rectangularFace = from item in facesAll
								let pf = item as PlanarFace
								where pf != null
								select item;
							if (rectangularFace.Count<Face>() == 4)
							{
								insertElementData = IfcGeometry.GetShape_Rectangular(familySymbol, facesAll);
							}
						}
						else
						{
							if (facesAll.Count == 6)
							{
								insertElementData = IfcGeometry.GetShape_Rectangular(familySymbol, facesAll);
							}
							else
							{
								insertElementData = IfcGeometry.GetShape_Round(familySymbol, facesAll);
							}
						}
						if (insertElementData != null)
						{
							return insertElementData.Shape;
						}
					}
				}
				catch
				{
				}
			}
			return Common.StorageClasses.Shape.None;
		}
		/// <summary>
		/// Shape.Undefined, and any shape without a case such as Shape.None, map to
		/// ConnectorProfileType.Invalid.
		/// </summary>
		public static ConnectorProfileType GetConnectorProfileTypeByIFCShape(Common.StorageClasses.Shape shape)
		{
			switch (shape)
			{
				case Common.StorageClasses.Shape.Undefined:
				{
					return ConnectorProfileType.Invalid;
				}
				case Common.StorageClasses.Shape.Rectangular:
				{
					return ConnectorProfileType.Rectangular;
				}
				case Common.StorageClasses.Shape.Round:
				{
					return ConnectorProfileType.Round;
				}
				case Common.StorageClasses.Shape.Oval:
				{
					return ConnectorProfileType.Oval;
				}
			}
			return ConnectorProfileType.Invalid;
		}
		/// <summary>
		/// Removes insulation from both section dimensions and then rounds them to display units;
		/// rounding runs even when no insulation applies.
		/// </summary>
		private static void CorrectThickness(ref InsertElementData result, Document doc)
		{
			double insulation = 0.0;
			// The parameter set is initialised once from the first document seen, and later calls
			// reuse it whatever document they pass.
			if (ConstantsIfc.ParameterSet == null)
			{
				ConstantsIfc.InitDefault(doc);
			}
			if (result.Category == BuiltInCategory.OST_PipeCurves)
			{
				// Thickness is doubled because insulation sits on both sides of the section; the
				// -1.0 default doubles to -2.0, which fails the test below, so a missing value
				// subtracts nothing.
				insulation = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.PipeInsulationThickness_ParameterName, -1.0) * 2.0;
			}
			else
			{
				if (result.Category == BuiltInCategory.OST_DuctCurves)
				{
					switch (result.Shape)
					{
						case Common.StorageClasses.Shape.Rectangular:
						{
							insulation = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRectangular_ParameterName, -1.0) * 2.0;
							break;
						}
						case Common.StorageClasses.Shape.Round:
						{
							insulation = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRound_ParameterName, -1.0) * 2.0;
							break;
						}
						case Common.StorageClasses.Shape.Oval:
						{
							insulation = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessOval_ParameterName, -1.0) * 2.0;
							break;
						}
						default:
						{
							break;
						}
					}
				}
			}
			// Example: Dimention0 0.5 and insulation thickness 0.1 give 0.5 - 0.2 = 0.3; a result
			// at or below 0.001 keeps the original dimension instead of going to zero or negative.
			if (insulation >= 0.0)
			{
				double reducedDimention0 = result.Dimention0 - insulation;
				if (reducedDimention0 > 0.001)
				{
					result.Dimention0 = reducedDimention0;
				}
				double reducedDimention1 = result.Dimention1 - insulation;
				if (reducedDimention1 > 0.001)
				{
					result.Dimention1 = reducedDimention1;
				}
			}
			result.Dimention0 = IfcGeometry.RoundDimention(doc, result.Category, result.Dimention0);
			result.Dimention1 = IfcGeometry.RoundDimention(doc, result.Category, result.Dimention1);
		}
		/// <summary>
		/// Uses only edges that tessellate to exactly two points, so straight edges such as seams
		/// and box sides count and curved edges are skipped.
		/// </summary>
		private static InsertElementData GetShape_Round(Element element, List<Face> faces)
		{
			try
			{
				InsertElementData insertElementData = new InsertElementData();
				PlaneData planeData = new PlaneData();
				List<PointsPair> edges = new List<PointsPair>();
				List<Face>.Enumerator enumerator = faces.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Face face = enumerator.Current;
						foreach (EdgeArray edgeLoop in face.EdgeLoops)
						{
							foreach (Edge edge in edgeLoop)
							{
								List<XYZ> edgePoints = edge.Tessellate().ToList();
								if (edgePoints.Count == 2)
								{
									edges.Add(new PointsPair(edgePoints[0], edgePoints[1]));
								}
							}
						}
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				// Distinct lengths of those edges, longest first, compared as GetDistance(3)
				// values; exactly two are required, the axis length and one other.
				List<double> distances = (from item in edges
					let dist = item.GetDistance(3)
					orderby dist descending
					select dist).Distinct<double>().ToList<double>();
				InsertElementData result;
				if (distances.Count != 2)
				{
					result = null;
				}
				else
				{
					PointsPair pointsPair = null;
					List<PointsPair> longestEdges = (from item in edges
						let dist = item.GetDistance(3)
						where dist == distances[0]
						select item).ToList<PointsPair>();
					pointsPair = longestEdges[0];
					XYZ axis = (pointsPair.Point1 - pointsPair.Point0).Normalize();
					// This test is true when the longest length is under twice the other. Example:
					// lengths 1.5 and 1.0 give 0.5 < 1.0, so the axis is re-checked; 3.0 and 1.0
					// give 2.0 >= 1.0, so the longest edge stays the axis.
					if (distances[0] - distances[1] < distances[1])
					{
						// Edges are split by whether they are collinear with the current axis,
						// largest group first; if that group's first edge is not of the longest
						// length, it becomes the axis edge instead.
						var source = from item in edges
							let vec = item.GetVector()
							let collinear = VectorUtils.IsCollinearVectors(vec, axis, 0.001)
							group item by collinear into g
							let first = g.FirstOrDefault<PointsPair>()
							let firstDist = first.GetDistance(3)
							let c = g.Count<PointsPair>()
							orderby c descending
							select new
							{
								firstDist,
								g.Key,
								c,
								first
							};
						var largestGroup = source.FirstOrDefault();
						if (largestGroup != null && largestGroup.firstDist != distances[0])
						{
							pointsPair = largestGroup.first;
							axis = (pointsPair.Point1 - pointsPair.Point0).Normalize();
						}
					}
					// The end planes pass through the axis edge's two endpoints with opposite
					// normals; an edge is put in group 0 or group 1 only when both its endpoints
					// lie within 0.001 of that plane, and edges running between the planes are
					// ignored.
					Plane plane = new Plane(axis, pointsPair.Point0);
					Plane plane2 = new Plane(axis.Negate(), pointsPair.Point1);
					foreach (PointsPair lineBoundPair in edges)
					{
						XYZ point0OnPlane = ProjectionUtils.PointProjectionOnPlane(plane, lineBoundPair.Point0);
						XYZ point1OnPlane = ProjectionUtils.PointProjectionOnPlane(plane, lineBoundPair.Point1);
						XYZ point0OnPlane2 = ProjectionUtils.PointProjectionOnPlane(plane2, lineBoundPair.Point0);
						XYZ point1OnPlane2 = ProjectionUtils.PointProjectionOnPlane(plane2, lineBoundPair.Point1);
						if (lineBoundPair.Point0.DistanceTo(point0OnPlane) < 0.001 && lineBoundPair.Point1.DistanceTo(point1OnPlane) < 0.001)
						{
							planeData.AddItem(0, plane, lineBoundPair.Point0);
							planeData.AddItem(0, plane, lineBoundPair.Point1);
						}
						else
						{
							if (lineBoundPair.Point0.DistanceTo(point0OnPlane2) < 0.001 && lineBoundPair.Point1.DistanceTo(point1OnPlane2) < 0.001)
							{
								planeData.AddItem(1, plane2, lineBoundPair.Point0);
								planeData.AddItem(1, plane2, lineBoundPair.Point1);
							}
						}
					}
					List<XYZ> midlePoints = planeData.GetMidlePoints();
					// Diameter is the distance from the first point in group 0 to the farthest
					// point in that group.
					XYZ start = planeData.Items[0].Points[0];
					XYZ farthest = (from item in planeData.Items[0].Points
						let dist = start.DistanceTo(item)
						orderby dist descending
						select item).First<XYZ>();
					// The two PlaneData midpoints become the ends of the location segment; if a
					// group received no points the indexing throws and null is returned.
					insertElementData.LocationPoints = new PointsPair(midlePoints[0], midlePoints[1]);
					insertElementData.Dimention0 = start.DistanceTo(farthest);
					insertElementData.Shape = Common.StorageClasses.Shape.Round;
					insertElementData.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
					result = insertElementData;
				}
				return result;
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", new object[] {
					ex
				});
			}
			return null;
		}
		/// <summary>
		/// Takes the axis from the longest straight edge of the two cylindrical faces, and takes
		/// the cap points from the curved edges of the two planar faces.
		/// </summary>
		private static InsertElementData GetShape_Round_Revit(Element element, List<Face> faces)
		{
			try
			{
				InsertElementData insertElementData = new InsertElementData();
				PlaneData planeData = new PlaneData();
				PointsPair pointsPair = null;
				IEnumerable<Face> cylindricalFaces = from item in faces
					let cil = item as CylindricalFace
					where cil != null
					select item;
				// When there are not two cylindrical faces, pointsPair stays null and the axis
				// computation below throws, which is caught and returns null.
				if (cylindricalFaces.Count<Face>() == 2)
				{
					List<PointsPair> seamEdges = new List<PointsPair>();
					foreach (Face face in cylindricalFaces)
					{
						foreach (EdgeArray edgeLoop in face.EdgeLoops)
						{
							foreach (Edge edge in edgeLoop)
							{
								List<XYZ> edgePoints = edge.Tessellate().ToList();
								if (edgePoints.Count == 2)
								{
									seamEdges.Add(new PointsPair(edgePoints[0], edgePoints[1]));
								}
							}
						}
					}
					List<double> distances = (from item in seamEdges
						let dist = item.GetDistance(3)
						orderby dist descending
						select dist).Distinct<double>().ToList<double>();
					List<PointsPair> longestEdges = (from item in seamEdges
						let dist = item.GetDistance(3)
						where dist == distances[0]
						select item).ToList<PointsPair>();
					pointsPair = longestEdges[0];
				}
				IEnumerable<Face> planarFaces = from item in faces
					let pf = item as PlanarFace
					where pf != null
					select item;
				if (planarFaces.Count<Face>() == 2)
				{
					List<PointsPair> capChords = new List<PointsPair>();
					foreach (Face face in planarFaces)
					{
						foreach (EdgeArray edgeLoop in face.EdgeLoops)
						{
							foreach (Edge edge in edgeLoop)
							{
								// Curved cap edges tessellate into more than two points; only the
								// first and last are kept as a chord, so the diameter below is
								// measured between chord endpoints.
								List<XYZ> capPoints = edge.Tessellate().ToList();
								if (capPoints.Count > 2)
								{
									capChords.Add(new PointsPair(capPoints[0], capPoints[capPoints.Count - 1]));
								}
							}
						}
					}
					// Axis, end planes and grouping follow the same rules as the edge-based round
					// routine.
					XYZ axis = (pointsPair.Point1 - pointsPair.Point0).Normalize();
					Plane plane = new Plane(axis, pointsPair.Point0);
					Plane plane2 = new Plane(axis.Negate(), pointsPair.Point1);
					foreach (PointsPair lineBoundPair in capChords)
					{
						XYZ point0OnPlane = ProjectionUtils.PointProjectionOnPlane(plane, lineBoundPair.Point0);
						XYZ point1OnPlane = ProjectionUtils.PointProjectionOnPlane(plane, lineBoundPair.Point1);
						XYZ point0OnPlane2 = ProjectionUtils.PointProjectionOnPlane(plane2, lineBoundPair.Point0);
						XYZ point1OnPlane2 = ProjectionUtils.PointProjectionOnPlane(plane2, lineBoundPair.Point1);
						if (lineBoundPair.Point0.DistanceTo(point0OnPlane) < 0.001 && lineBoundPair.Point1.DistanceTo(point1OnPlane) < 0.001)
						{
							planeData.AddItem(0, plane, lineBoundPair.Point0);
							planeData.AddItem(0, plane, lineBoundPair.Point1);
						}
						else
						{
							if (lineBoundPair.Point0.DistanceTo(point0OnPlane2) < 0.001 && lineBoundPair.Point1.DistanceTo(point1OnPlane2) < 0.001)
							{
								planeData.AddItem(1, plane2, lineBoundPair.Point0);
								planeData.AddItem(1, plane2, lineBoundPair.Point1);
							}
						}
					}
					List<XYZ> midlePoints = planeData.GetMidlePoints();
					XYZ start = planeData.Items[0].Points[0];
					XYZ farthest = (from item in planeData.Items[0].Points
						let dist = start.DistanceTo(item)
						orderby dist descending
						select item).First<XYZ>();
					insertElementData.LocationPoints = new PointsPair(midlePoints[0], midlePoints[1]);
					insertElementData.Dimention0 = start.DistanceTo(farthest);
					insertElementData.Shape = Common.StorageClasses.Shape.Round;
					insertElementData.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
				}
				// Without exactly two planar faces the InsertElementData comes back with none of
				// its fields set by this method.
				return insertElementData;
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", new object[] {
					ex
				});
			}
			return null;
		}
		/// <summary>
		/// Needs two or three distinct straight-edge lengths; any other count falls through to a
		/// null return.
		/// </summary>
		private static InsertElementData GetShape_Rectangular(Element element, List<Face> faces)
		{
			try
			{
				// A known axis overrides the guess that the longest edge runs along the axis,
				// which matters for short, wide boxes.
				XYZ knownAxis = IfcGeometry.GetEadgeVector(element, faces);
				PlaneData planeData = new PlaneData();
				InsertElementData insertElementData = new InsertElementData();
				List<PointsPair> edges = new List<PointsPair>();
				List<Face>.Enumerator enumerator = faces.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Face face = enumerator.Current;
						foreach (EdgeArray edgeLoop in face.EdgeLoops)
						{
							foreach (Edge edge in edgeLoop)
							{
								List<XYZ> edgePoints = edge.Tessellate().ToList();
								if (edgePoints.Count == 2)
								{
									edges.Add(new PointsPair(edgePoints[0], edgePoints[1]));
								}
							}
						}
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				List<double> distances = (from item in edges
					let dist = item.GetDistance(3)
					orderby dist descending
					select dist).Distinct<double>().ToList<double>();
				double dimention0 = 0.0;
				double dimention1 = 0.0;
				PointsPair pointsPair = null;
				// Example with three lengths 3.0, 0.5, 0.3: the axis length 3.0 is removed,
				// leaving 0.5 as Dimention0 and 0.3 as Dimention1. With two lengths only one side
				// remains, so the section is treated as square.
				if (distances.Count == 3 || distances.Count == 2)
				{
					List<PointsPair> longestEdges = (from item in edges
						let dist = item.GetDistance(3)
						where dist == distances[0]
						select item).ToList<PointsPair>();
					pointsPair = longestEdges[0];
					XYZ vector = (pointsPair.Point1 - pointsPair.Point0).Normalize();
					// With a known axis, the first edge collinear with it becomes the axis edge,
					// and if no edge is collinear, source[0] throws and null is returned.
					if (knownAxis != null)
					{
						vector = knownAxis;
						var source = (from item in edges
							let vect = item.GetVector()
							let dist = item.GetDistance(3)
							where VectorUtils.IsCollinearVectors(vector, vect, 0.001)
							select new
							{
								dist,
								item
							}).ToList();
						pointsPair = source[0].item;
						vector = (pointsPair.Point1 - pointsPair.Point0).Normalize();
						double pairDistance = source[0].dist;
						// Removes the first distinct length within 0.001 of the axis edge's
						// length; breaking right after Remove keeps the foreach from continuing
						// over a modified list.
						foreach (double distance in distances)
						{
							if (Math.Abs(distance - pairDistance) < 0.001)
							{
								distances.Remove(distance);
								break;
							}
						}
					}
					else
					{
						// Without a known axis, the longest length is taken as the axis length.
						distances.RemoveAt(0);
					}
					Plane plane = new Plane(vector, pointsPair.Point0);
					Plane plane2 = new Plane(vector.Negate(), pointsPair.Point1);
					// Side edges are those with the largest remaining length; only they are
					// grouped on the end planes, so the midpoints come from the two end
					// rectangles.
					List<PointsPair> sideEdges = (from item in edges
						let dist = item.GetDistance(3)
						where dist == distances[0]
						select item).ToList<PointsPair>();
					// Stored dimensions use GetDistance(-1), while matching uses GetDistance(3)
					// values.
					dimention0 = sideEdges[0].GetDistance(-1);
					foreach (PointsPair lineBoundPair in sideEdges)
					{
						XYZ point0OnPlane = ProjectionUtils.PointProjectionOnPlane(plane, lineBoundPair.Point0);
						XYZ point1OnPlane = ProjectionUtils.PointProjectionOnPlane(plane, lineBoundPair.Point1);
						XYZ point0OnPlane2 = ProjectionUtils.PointProjectionOnPlane(plane2, lineBoundPair.Point0);
						XYZ point1OnPlane2 = ProjectionUtils.PointProjectionOnPlane(plane2, lineBoundPair.Point1);
						if (lineBoundPair.Point0.DistanceTo(point0OnPlane) < 0.001 && lineBoundPair.Point1.DistanceTo(point1OnPlane) < 0.001)
						{
							planeData.AddItem(0, plane, lineBoundPair.Point0);
							planeData.AddItem(0, plane, lineBoundPair.Point1);
						}
						else
						{
							if (lineBoundPair.Point0.DistanceTo(point0OnPlane2) < 0.001 && lineBoundPair.Point1.DistanceTo(point1OnPlane2) < 0.001)
							{
								planeData.AddItem(1, plane2, lineBoundPair.Point0);
								planeData.AddItem(1, plane2, lineBoundPair.Point1);
							}
						}
					}
					List<XYZ> midlePoints = planeData.GetMidlePoints();
					// Two lengths left after removal means the original list had three, so the
					// second side comes from the smaller remaining length.
					if (distances.Count == 2)
					{
						List<PointsPair> otherSideEdges = (from item in edges
							let dist = item.GetDistance(3)
							where dist == distances[1]
							select item).ToList<PointsPair>();
						dimention1 = otherSideEdges[0].GetDistance(-1);
					}
					else
					{
						// In the square case, Dimention1 copies Dimention0 when it exceeds 0.001.
						if (dimention0 > 0.001)
						{
							dimention1 = dimention0;
						}
						else
						{
							if (dimention1 > 0.001)
							{
								dimention0 = dimention1;
							}
						}
					}
					insertElementData.LocationPoints = new PointsPair(midlePoints[0], midlePoints[1]);
					insertElementData.Dimention0 = dimention0;
					insertElementData.Dimention1 = dimention1;
					insertElementData.Shape = Common.StorageClasses.Shape.Rectangular;
					insertElementData.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
					return insertElementData;
				}
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", new object[] {
					ex
				});
			}
			return null;
		}
		/// <summary>
		/// Finds the run direction of a box or four-sided body, or null when it cannot be fixed.
		/// </summary>
		private static XYZ GetEadgeVector(Element element, List<Face> faces)
		{
			try
			{
				if (faces.Count == 6)
				{
					// Six faces: a face counts as a connection face when a one-unit line from its
					// centre along its normal hits a nearby element within 0.001 of that centre.
					// The shared normal is returned only if every connection face is collinear
					// with the first; mixed normals or no hits give null.
					List<Element> elementsByBoundingBoxXYZ = CollectorUtils.GetElementsByBoundingBoxXYZ(element, true);
					List<PlanarFace> connectionFaces = new List<PlanarFace>(0);
					List<Face>.Enumerator enumerator = faces.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							Face face = enumerator.Current;
							PlanarFace planarFace = face as PlanarFace;
							if (planarFace != null)
							{
								XYZ normal = planarFace.Normal;
								XYZ mp = FaceUtils.GetMiddlePointOfFace(face);
								Line line = LineUtils.NewLineBound(mp, mp + normal * 1.0);
								List<Element>.Enumerator enumerator2 = elementsByBoundingBoxXYZ.GetEnumerator();
								try
								{
									while (enumerator2.MoveNext())
									{
										Element nearbyElement = enumerator2.Current;
										List<XYZ> intersections = IntersectionUtils.FindIntersectionsMethod(line, nearbyElement);
										IEnumerable<XYZ> hitsAtCentre = from item in intersections
											let dist = mp.DistanceTo(item)
											where dist < 0.001
											select item;
										// A face is added once per element that hits it, so
										// duplicates can occur; the collinearity check below is
										// unaffected by them.
										if (hitsAtCentre.Count<XYZ>() > 0)
										{
											connectionFaces.Add(planarFace);
										}
									}
								}
								finally
								{
									enumerator2.Dispose();
								}
							}
						}
					}
					finally
					{
						enumerator.Dispose();
					}
					if (connectionFaces.Count > 0)
					{
						XYZ firstNormal = connectionFaces[0].Normal;
						List<PlanarFace>.Enumerator enumerator3 = connectionFaces.GetEnumerator();
						try
						{
							while (enumerator3.MoveNext())
							{
								PlanarFace connectionFace = enumerator3.Current;
								if (!VectorUtils.IsCollinearVectors(firstNormal, connectionFace.Normal, 0.001))
								{
									return null;
								}
							}
						}
						finally
						{
							enumerator3.Dispose();
						}
						return firstNormal;
					}
				}
				else
				{
					// Four faces: the first face's normal is crossed with the normal of a face at
					// a right angle to it (within 0.001 radians of pi/2). Example: normals (0,0,1)
					// and (0,1,0) give (0,1,0) x (0,0,1) = (1,0,0).
					if (faces.Count == 4)
					{
						PlanarFace facePlanar = faces[0] as PlanarFace;
						if (facePlanar != null)
						{
							XYZ faceVector = facePlanar.Normal;
							var source = from item in faces
								let pff = item as PlanarFace
								let norm = pff != null ? pff.Normal : null
								let angle = pff != null ? faceVector.AngleTo(pff.Normal) : 0.0
								where norm != null && Math.Abs(1.5707963267948966 - angle) < 0.001
								select new
								{
									norm,
									item
								};
							// If no face is perpendicular, First throws and the catch returns
							// null; a non-planar first face also returns null.
							return source.First().norm.CrossProduct(faceVector);
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", new object[] {
					ex
				});
			}
			return null;
		}
		/// <summary>
		/// Converts to millimetres or inches according to the document's display unit system,
		/// rounds, and converts back; other display unit systems return 0.0.
		/// </summary>
		private static double RoundDimention(Document document, BuiltInCategory category, double value)
		{
			double result = 0.0;
			DisplayUnit displayUnitSystem = document.DisplayUnitSystem;
			switch (displayUnitSystem)
			{
				case DisplayUnit.METRIC:
				{
					double millimeters = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, value);
					// Math.Round uses banker's rounding, so 202.5 mm becomes 202 mm, while 203.5
					// mm becomes 204 mm.
					double roundedMillimeters = Math.Round(millimeters, 0);
					if (category == BuiltInCategory.OST_DuctCurves)
					{
						// Ducts replace the whole-millimetre rounding with
						// DoubleUtilities.RoundOff using a step of 10.0.
						roundedMillimeters = DoubleUtilities.RoundOff(millimeters, 10.0);
					}
					result = MyUnit.CovertToAPI(roundedMillimeters, DisplayUnitType.DUT_MILLIMETERS);
					break;
				}
				case DisplayUnit.IMPERIAL:
				{
					double inches = MyUnit.CovertFromAPI(DisplayUnitType.DUT_DECIMAL_INCHES, value);
					// Imperial values are rounded to whole inches for every category; example: 0.5
					// feet in API units is 6 inches and stays 6.
					result = MyUnit.CovertToAPI(Math.Round(inches, 0), DisplayUnitType.DUT_DECIMAL_INCHES);
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// A vertical segment sets heigt and a horizontal one sets width; any other direction
		/// leaves both unchanged.
		/// </summary>
		private static void GetWidthHeigt(Document document, ref double width, ref double heigt, PointsPair lbp)
		{
			Line line = lbp.ToLine(document);
			if (LineUtils.IsLineVertical(line) == TriState.True)
			{
				heigt = lbp.GetDistance(-1);
			}
			else
			{
				if (CurveUtils.IsHorizontal(line))
				{
					width = lbp.GetDistance(-1);
				}
			}
		}
		/// <summary>
		/// True when some MEP curve of the given category has its location-curve midpoint within
		/// 0.001 of the middle of the instance's computed location segment.
		/// </summary>
		public static bool ContainsMepCurve(FamilyInstance element, BuiltInCategory bic)
		{
			try
			{
				if (element == null)
				{
					return false;
				}
				// Thickness correction is skipped here, because only the location segment is used.
				InsertElementData insertElementData = IfcGeometry.GetInsertElementData(element, bic, false);
				if (insertElementData != null)
				{
					XYZ middlePoint = PointUtils.GetMiddlePoint(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1);
					// Only elements found at that middle point are tested; a null element, no
					// insert data or any exception gives false.
					FilteredElementCollector filteredElementCollectorByPointContains = FilteredElementCollectorUtils.GetFilteredElementCollectorByPointContains(element.Document, middlePoint);
					using (IEnumerator<Element> enumerator = filteredElementCollectorByPointContains.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							Element current = enumerator.Current;
							if (current is MEPCurve && current.Category.Id.IntegerValue == (int)bic)
							{
								Curve locationCurveCurve = LocationUtils.GetLocationCurveCurve(current);
								XYZ middlePointOfCurve = CurveUtils.GetMiddlePointOfCurve(locationCurveCurve);
								if (middlePoint.DistanceTo(middlePointOfCurve) < 0.001)
								{
									return true;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", new object[] {
					ex
				});
			}
			return false;
		}
	}
}
