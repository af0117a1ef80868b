namespace NordeMex.Geometry
{
	using System.Collections.Generic;
	using System.Linq;
	using Autodesk.Revit.DB;
	using NordeMex.DebugUtilities;
	using System;
	using Autodesk.Revit.DB.Analysis;
	using Autodesk.Revit.UI;

	/// <summary>
	///     Utility functions to draw  info in the view
	/// </summary>
	public class DrawUtils
	{
		/// <summary>
		/// Draws a segment as a model line on a sketch plane that contains both points; returns
		/// null if the created curve is not a ModelLine.
		/// </summary>
		public static ModelLine DrawLine(Document oDocument, XYZ XYZ1, XYZ XYZ2)
		{
			Autodesk.Revit.Creation.Document CreationDoc = oDocument.Create;

			Autodesk.Revit.Creation.Application appDoc = oDocument.Application.Create;

			//Create XYZ perpendicular of the given XYZ.

			var normal = (XYZ2 - XYZ1).Normalize();

			XYZ perpendicular = null;
			// A near-vertical direction would be almost parallel to Z, making the cross product
			// close to zero, so X is used instead once |Z| reaches 0.9.
			if (System.Math.Abs(normal.Z) < 0.9)
			{
				perpendicular = new XYZ(0, 0, 1);
			}
			else
			{
				perpendicular = new XYZ(1, 0, 0);
			}

			// Crossing the direction with a non-parallel axis gives a plane normal perpendicular
			// to the segment, so the segment lies in the plane.
			XYZ firstDirection = normal.CrossProduct(perpendicular).Normalize();

			//Create plane from first and second XYZ
			var basePlane = appDoc.NewPlane(firstDirection, XYZ1);

			//Create sketch plane
			SketchPlane newSketchPlane = PlaneUtils.NewSketchPlane(oDocument, basePlane);

			//Create line between first and second XYZ
			Line line = LineUtils.NewLine(XYZ1, XYZ2, true);

			//Create model line line
			return CreationDoc.NewModelCurve(line, newSketchPlane) as ModelLine;
		}

		public static ModelCurve DrawCurve(Document oDocument, Curve curve)
		{
			// Only the two end points are used, so an arc or spline is drawn as its straight
			// chord.
			return DrawLine(oDocument, CurveUtils.GetEndPoint(curve, 0), CurveUtils.GetEndPoint(curve, 1));
		}

		/// <summary>
		/// Draws a segment centred on point and reaching linearOffset along vector in each
		/// direction; with a unit vector and offset 2 the segment is 4 long.
		/// </summary>
		public static ModelLine DrawLine(Document oDocument, XYZ point, XYZ vector, double linearOffset)
		{
			var p1 = point + vector * linearOffset;
			var p2 = point - vector * linearOffset;

			return DrawLine(oDocument, p1, p2);
		}

		public static ModelLine DrawLine(Document document, Curve line)
		{
			return DrawLine(document, line, 0);
		}

		public static ModelLine DrawLine(Document oDocument, Curve line, double offset)
		{
			// The offset shifts both ends along global Z, lifting the line without changing its
			// direction.
			return DrawLine(oDocument, CurveUtils.GetEndPoint(line, 0) + new XYZ(0, 0, offset), CurveUtils.GetEndPoint(line, 1) + new XYZ(0, 0, offset));
		}

		public static void DrawVector(Document oDocument, XYZ start, XYZ vector)
		{
			DrawVector(oDocument, start, vector, 0);
		}

		/// <summary>
		/// Draws the shaft and four short arrowhead strokes at the tip, after lifting the start by
		/// offset along Z.
		/// </summary>
		public static void DrawVector(Document oDocument, XYZ start, XYZ vector, double offset)
		{
			start += new XYZ(0, 0, offset);
			var vectorEnd = start + vector;
			var normalization = XYZ.Zero;
			// Shorter vectors get no shaft and keep a zero normalization, so only the four head
			// strokes are drawn around the tip.
			if (vector.GetLength() > 0.001)
			{
				//workaround: some vectors were wrongly null  or very small and normalization was not working
				normalization = vector.Normalize();
				DrawLine(oDocument, start, vectorEnd);
			}

			//just for the arrow direction
			DrawLine(oDocument, vectorEnd, vectorEnd + new XYZ(.1, .1, 0) - normalization * .2);
			DrawLine(oDocument, vectorEnd, vectorEnd + new XYZ(-.1, -.1, 0) - normalization * .2);
			DrawLine(oDocument, vectorEnd, vectorEnd + new XYZ(.1, -.1, 0) - normalization * .2);
			DrawLine(oDocument, vectorEnd, vectorEnd + new XYZ(-.1, .1, 0) - normalization * .2);
		}

		public static void DrawCurveArray(Document oDocument, CurveArray profile)
		{
			foreach (Curve line in profile)
			{
				DrawLine(oDocument, line);
			}
		}

		public static void DrawCurveArrayAsCurves(Document oDocument, CurveArray profile)
		{
			foreach (Curve line in profile)
			{
				DrawCurve(oDocument, line);
			}
		}

		public static void DrawLineAsVector(Document oDocument, Curve line, double offset)
		{
			DrawLineAsVector(oDocument, CurveUtils.GetEndPoint(line, 0), CurveUtils.GetEndPoint(line, 1), offset);
		}

		public static void DrawLineAsVector(Document oDocument, XYZ XYZ1, XYZ XYZ2, double offset)
		{
			// The whole offset goes onto the start point and the vector is the unchanged
			// difference, so the arrow keeps the segment's length and direction.
			DrawVector(oDocument, XYZ1 + new XYZ(0, 0, offset), XYZ2 - XYZ1, 0);
		}

		/// <summary>
		///     Draw the edges of a given face
		/// </summary>
		/// <param name="oDocument"></param>
		/// <param name="face"></param>
		/// <param name="drawOriginNormal">if true also the normal is drawn</param>
		/// <param name="originNormalDistance">the distance to make the normal visible</param>
		/// <returns></returns>
		public static List<ModelLine> DrawFaceEadges(Document oDocument, Face face, bool drawOriginNormal = false, double originNormalDistance = 1)
		{
			var modelLines = new List<ModelLine>();

			foreach (EdgeArray loop in face.EdgeLoops)
			{
				foreach (Edge edge in loop)
				{
					//The Edge class has a Tessellate member function
					//that returns a collection of points that 
					//approximates the underlying geometry. 
					var pts = edge.Tessellate().ToList();

					//Connect each point with a line
					for (var i = 0; i < pts.Count - 1; i++)
					{
						ModelLine l = DrawLine(oDocument, pts[i], pts[i + 1]);
						modelLines.Add(l);
					}
				}

			}

			if (drawOriginNormal)
			{
				// draw the normal only if needed and in case it is possible
				if (face is PlanarFace fPlanar)
				{
					var origin = fPlanar.Origin;
					var target = origin + fPlanar.Normal * originNormalDistance;

					ModelLine lineNormal = DrawLine(oDocument, origin, target);
					modelLines.Add(lineNormal);
				}
			}

			return modelLines;
		}

		/// <summary>
		///     draw family instance Vectors
		/// </summary>
		/// <param name="familyInstance"></param>
		/// <param name="drawCrossProduct">if true draw also the cross product</param>
		public static void DrawFamilyInstanceVectors(FamilyInstance familyInstance, bool drawCrossProduct)
		{
			try
			{
				var document = familyInstance.Document;
				//Point of given element:
				var location = LocationUtils.GetLocationPointPoint(familyInstance);

				// orientations
				var Facing = familyInstance.FacingOrientation;

				//Draw FacingOrientation vector with giver element location point as start point:
				var FacingEnd = location + Facing * 2;
				DrawLine(document, location, FacingEnd);

				var Hand = familyInstance.HandOrientation;

				//Draw HandOrientation vector with giver element location point as start point:
				var HandEnd = location + Hand * 10;
				DrawLine(document, location, HandEnd);

				if (drawCrossProduct)
				{
					var crossProduct = familyInstance.FacingOrientation.CrossProduct(familyInstance.HandOrientation);
					//Draw CrossProduct vector with giver element location point as start point:
					var CrossProductEnd = location + crossProduct * 20;
					DrawLine(document, location, CrossProductEnd);
				}
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine($" DrawFamilyInstanceVectors(Autodesk.Revit.DB.Document oDocument, FamilyInstance fi, bool drawCrossProduct)  ", e);
			}
		}

		/// <summary>
		/// Draws the solid object.
		/// </summary>
		/// <param name="oDocument">The Revit document.</param>
		/// <param name="solid">The solid object to be drawn.</param>
		public static List<ModelLine> DrawSolid(Document oDocument, Solid solid)
		{
			try
			{
				var lines = new List<ModelLine>();

				//Access the revit solid faces
				//Return a FaceArray object that contains the faces of the given Solid.

				foreach (Face aFace in solid.Faces)
				{
					var surfaceLines = DrawFaceEadges(oDocument, aFace);
					foreach (var item in surfaceLines)
					{
						lines.Add(item);
					}
				}

				return lines;
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine($" DrawSolid(Document oDocument, Solid solid)  ", e);
			}
			return null;
		}

		/// <summary>
		/// Only the normal is drawn, as a segment of length 1 from the origin; origin and normal
		/// arguments override the plane's own values when given.
		/// </summary>
		public static List<ModelLine> DrawPlane(Document oDocument, Plane plane, XYZ origin = null, XYZ normal = null)
		{
			var lines = new List<ModelLine>();
			var planeOrigin = plane.Origin;
			var planeNormal = plane.Normal;

			if (origin is object)
			{
				planeOrigin = origin;
			}
			if (normal is object)
			{
				planeNormal = normal;
			}

			var normalTarget = planeOrigin + planeNormal * 1;
			var normalLine = DrawLine(oDocument, planeOrigin, normalTarget);
			lines.Add(normalLine);

			return lines;
		}

		public static ModelCurve DrawAreaBoundaryCurve(Document doc, Curve oCurve, ViewPlan oAreaView)
		{
			try
			{
				Autodesk.Revit.Creation.Document CreationDoc = doc.Create;

				Autodesk.Revit.Creation.Application appDoc = doc.Application.Create;

				// The sketch plane is spanned by X and Y through the curve's start, so it is
				// horizontal at that height.
				Plane basePlane = appDoc.NewPlane(new XYZ(1, 0, 0), new XYZ(0, 1, 0), CurveUtils.GetEndPoint(oCurve, 0));

				//Create sketch plane
				SketchPlane newSketchPlane = PlaneUtils.NewSketchPlane(doc, basePlane);

				//Create model line line
				return CreationDoc.NewAreaBoundaryLine(newSketchPlane, oCurve, oAreaView);
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine($" aaaa  ", e);
			}

			return null;
		}

		public static ModelCurve DrawArc(Document oDocument, Arc arc, double normalLength = 0)
		{
			try
			{
				Autodesk.Revit.Creation.Document CreationDoc = oDocument.Create;

				Autodesk.Revit.Creation.Application appDoc = oDocument.Application.Create;

				// The arc's own normal and a point on it define the plane, so the arc lies in the
				// sketch plane.
				Plane basePlane = appDoc.NewPlane(arc.Normal, CurveUtils.GetEndPoint(arc, 0));

				//Create sketch plane
				SketchPlane newSketchPlane = PlaneUtils.NewSketchPlane(oDocument, basePlane);

				// The normal is drawn from the centre only when longer than 0.1; the default 0
				// skips it.
				if (normalLength > 0.1)
				{
					DrawLine(oDocument, arc.Center, arc.Center + arc.Normal * normalLength);
				}

				return CreationDoc.NewModelCurve(arc, newSketchPlane);
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine($" DrawArc(Document oDocument, Arc arc, double normalLength = 0.0)  ", e);
			}

			return null;
		}

		/// <summary>
		/// Draws the solid object.
		/// </summary>
		/// <param name="oDocument">The Revit document.</param>
		/// <param name="solid">The solid object to be drawn.</param>
		public static List<ModelLine> DrawSolidTriangulated(Document oDocument, Solid solid)
		{
			try
			{
				var lines = new List<ModelLine>();

				//Access the revit solid faces
				//Return a FaceArray object that contains the faces of the given Solid.

				foreach (Face aFace in solid.Faces)
				{
					var surfaceLines = DrawFaceEadgesTriangulated(oDocument, aFace);
					foreach (ModelLine item in surfaceLines)
					{
						lines.Add(item);
					}
				}

				return lines;
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine($" DrawSolid(Document oDocument, Solid solid)  ", e);
			}
			return null;
		}

		public static List<ModelLine> DrawFaceEadgesTriangulated(Document oDocument, Face face)
		{
			// Triangulation replaces curved faces by flat triangles whose vertices are then
			// joined.
			Mesh mesh = face.Triangulate();
			return DrawMesh(oDocument, mesh);
		}

		/// <summary>
		/// Draw a mesh.
		/// </summary>
		/// <param name="oDocument"></param>
		/// <param name="mesh"></param>
		private static List<ModelLine> DrawMesh(Document oDocument, Mesh mesh)
		{
			var linesDrawn = new List<ModelLine>();

			var vertices = mesh.Vertices;
			// Walks the vertex list in order, not by triangle, joining consecutive vertices and
			// then closing back to the first one.
			for (var j = 0; j < vertices.Count - 2; j++)
			{
				try
				{
					var line = DrawLine(oDocument, vertices[j], vertices[j + 1]);
					linesDrawn.Add(line);
				}
				catch (Exception)
				{
				}
			}
			try
			{
				var line = DrawLine(oDocument, vertices[vertices.Count - 1], vertices[0]);
				linesDrawn.Add(line);
			}
			catch (Exception)
			{ }
			return linesDrawn;
		}

		public static void DrawFaces(ExternalCommandData _commandData, List<Tuple<Face, XYZ>> intersectingFaces, Autodesk.Revit.DB.Transform tr)
		{
			foreach (var intersectingFace in intersectingFaces)
			{
				// The transform and the XYZ in each tuple are not used; faces are drawn in the
				// active document as given.
				DrawFaceEadges(_commandData.Application.ActiveUIDocument.Document, intersectingFace.Item1);
			}
		}

		public static List<ModelLine> DrawPolyline(Autodesk.Revit.DB.Document document, Polyloop pl)
		{
			var lines = new List<ModelLine>();
			var points = pl.GetPoints().ToList();
			// Consecutive points are joined and the last is joined back to the first to close the
			// loop.
			for (var i = 0; i < points.Count - 1; i++)
			{
				var p1 = points[i];
				var p2 = points[i + 1];
				var line = DrawLine(document, p1, p2);
				lines.Add(line);
			}
			//for the last one
			var line2 = DrawLine(document, points[points.Count - 1], points[0]);
			lines.Add(line2);

			return lines;
		}

		public static void DrawPoint(Autodesk.Revit.DB.Document oDocument, XYZ origin)
		{
			// Marks the point with six 0.1-long strokes along the positive and negative X, Y and Z
			// axes.
			var x1 = origin + new XYZ(0.1, 0, 0);
			var x2 = origin + new XYZ(-0.1, 0, 0);
			var y1 = origin + new XYZ(0, 0.1, 0);
			var y2 = origin + new XYZ(0, -0.1, 0);
			var z1 = origin + new XYZ(0, 0, 0.1);
			var z2 = origin + new XYZ(0, 0, -0.1);

			DrawLine(oDocument, origin, x1);
			DrawLine(oDocument, origin, x2);
			DrawLine(oDocument, origin, y1);
			DrawLine(oDocument, origin, y2);
			DrawLine(oDocument, origin, z1);
			DrawLine(oDocument, origin, z2);
		}

		/// <summary>
		/// Draw a line based in Families
		/// </summary>
		/// <param name="document"></param>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		public static void DrawModelLine(Autodesk.Revit.DB.Document document, XYZ startPoint, XYZ endPoint)
		{
			// Uses the family creation factory, so this applies to a family document.
			Autodesk.Revit.Creation.FamilyItemFactory CreationDoc = document.FamilyCreate;

			Autodesk.Revit.Creation.Application appDoc = document.Application.Create;

			Line line = LineUtils.NewLine(startPoint, endPoint, true);
			Curve newCurve = line;
			// The plane is horizontal through the start point, so the line must lie in that plane.
			var basePlane = appDoc.NewPlane(XYZ.BasisZ, startPoint);

			SketchPlane newSketchPlane = null;
			newSketchPlane = PlaneUtils.NewSketchPlane(document, basePlane);

			CreationDoc.NewModelCurve(newCurve, newSketchPlane);
		}
	}
}
