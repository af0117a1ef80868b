/*
 * Pairs an intersection point with the face it lies on and builds such pairs for a curve crossing
 * an element.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.Global;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class PointAndFace
    {
		public XYZ Point;
		public Autodesk.Revit.DB.Face Face;

        public PointAndFace() { }
        public PointAndFace(XYZ point, Autodesk.Revit.DB.Face face)
        {
            Point = point;
            Face = face;
        }

        public static List<PointAndFace> GetIntersections(Curve curve, Element element)
        {
            try
            {
                var list = new List<PointAndFace>();
                var faces = new List<Face>();
                // Relies on IntersectionUtils filling faces in step with points, so faces[i] is
                // the face for points[i]; if faces is shorter, the index throws and the method
                // returns null.
                List<XYZ> points = IntersectionUtils.GetIntersections(curve, element, ref faces);
                for (int i = 0; i < points.Count; i++)
                {
                    var paf = new PointAndFace(points[i], faces[i]);
                    list.Add(paf);
                }
                return list;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetIntersections(Curve curve, Element element)  ", e);
            }
            // Null means failure and is logged; no intersections give an empty list.
            return null;
        }
    }
}
