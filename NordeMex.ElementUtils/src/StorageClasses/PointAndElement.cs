/*
 * Records points found on elements together with the element and, optionally, the face or plane
 * they came from, and finds where a curve crosses an element's solids. The main
 * FindIntersectionsMethod walks the element's geometry and intersects the curve with every solid
 * face. For each hit it adds the point to the returned list, the face to oFaces and a new
 * PointAndElement to the caller's list; the three shorter overloads only choose options and
 * defaults before calling it. GetNearestPoint picks the record closest to a point, and
 * PointAndElementByDirectionComparer orders records by their points along a direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;

using NordeMex.Global;
using NordeMex.Geometry.Comparers;
using NordeMex.Geometry;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class PointAndElement
    {
		/// <summary>
		/// Position in model coordinates when produced by FindIntersectionsMethod.
		/// </summary>
		public XYZ Point;
		public Element Element;
        /// <summary>
        /// Any object; only a PlanarFace or a Plane also yields a normal.
        /// </summary>
        public object AdditionalData;
        /// <summary>
        /// Stays XYZ.Zero unless the three-argument constructor finds a PlanarFace or Plane in
        /// AdditionalData.
        /// </summary>
        public XYZ AdditionalDataNormal = XYZ.Zero;

		public PointAndElement()
		{ }

		/// <summary>
		/// Leaves AdditionalData null and the normal at zero.
		/// </summary>
		public PointAndElement(XYZ point, Element element)
		{
			Point = point;
			Element = element;
        }

        /// <summary>
        /// Used by FindIntersectionsMethod with the hit face as the additional data.
        /// </summary>
        public PointAndElement(XYZ point, Element element, object additionalData)
        {
            Point = point;
            Element = element;
            AdditionalData = additionalData;
            // Must run after AdditionalData is set, since the normal is read from it.
            SetNormal();
        }

        /// <summary>
        /// Copies the normal of a PlanarFace or Plane; curved faces, other objects and null leave
        /// the zero vector, and errors are swallowed.
        /// </summary>
        private void SetNormal()
        {
            try
            {
                if (AdditionalData != null)
                {
                    if (AdditionalData is PlanarFace)
                    {
                        var face = AdditionalData as PlanarFace;
                        AdditionalDataNormal = face.Normal;
                    }

                    else if (AdditionalData is Plane)
                    {
                        var plane = AdditionalData as Plane;
                        AdditionalDataNormal = plane.Normal;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Get the nearest point to the point in the list.
        /// </summary>
        public static PointAndElement GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)
        {
            try
            {
                // Pairs each record with its distance and sorts ascending; e.g. for point (0,0,0)
                // and records at (3,0,0) and (1,1,0) the distances are 3 and about 1.41, so the
                // second wins. Equal distances keep list order because OrderBy is stable.
                var items = from item in pointAndElements.Select(item => new { item, dist = point.DistanceTo(item.Point) }).OrderBy(b => b.dist) select item.item;
                // An empty list gives null.
                return items.FirstOrDefault();
            }
            catch (Exception e)
            {
                // A null list, a null record or a record without a point lands here; the error is
                // logged and null returned.
                DebugUtils.WriteLine("  GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)  ", e);
            }
            return null;
        }

       
        /// <summary>
        /// Find intersections method.
        /// </summary>
        /// <param name="oCurve">Geometric element to use.</param>
        /// <param name="oElement">A Revit element.</param>
        /// <param name="oFaces">A list of faces.</param>
        /// <param name="uiApp">An Autodesk application.</param>
        /// <param name="opt">Options</param>
        public static List<XYZ> FindIntersectionsMethod(Autodesk.Revit.DB.Curve oCurve, Element oElement, ref List<Face> oFaces, UIApplication uiApp, Options opt)
        {
            // Only the points and, through oFaces, the faces reach the caller; the records and
            // transform built inside are discarded, and instance geometry is read from the symbol.
            List<PointAndElement> pointAndElementList = null;
            Autodesk.Revit.DB.Transform t = null;
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList, true, out t);
        }

        /// <summary>
        /// Find intersections method.
        /// </summary>
        /// <param name="oCurve">Geometric element to use.</param>
        /// <param name="oElement">A Revit element.</param>
        /// <param name="pointAndElementList">The intersection point and element</param>
        public static List<XYZ> FindIntersectionsMethod(Autodesk.Revit.DB.Curve oCurve, Element oElement, ref List<PointAndElement> pointAndElementList, bool useSymbolGeometryInInstance = true)
        {
            // Default Options are used and the faces are not returned to the caller.
            List<Face> oFaces = null;
            Options opt = new Options();
            Autodesk.Revit.DB.Transform t = null;
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList, useSymbolGeometryInInstance, out t);
        }

        /// <summary>
        /// Find intersections method.
        /// </summary>
        /// <param name="oCurve">Geometric element to use.</param>
        /// <param name="oElement">A Revit element.</param>
        /// <param name="pointAndElementList">The intersection point and element</param>
        /// <param name="t">Output transform</param>
        public static List<XYZ> FindIntersectionsMethod(Autodesk.Revit.DB.Curve oCurve, Element oElement, ref List<PointAndElement> pointAndElementList, out Autodesk.Revit.DB.Transform t, bool useSymbolGeometryInInstance = true)
        {
            List<Face> oFaces = null;
            Options opt = new Options();
            // Asks Revit to compute references on the geometry, so the faces found carry a
            // Reference; t reports the transform described at the main overload.
            opt.ComputeReferences = true;
            t = null;
            // t is assigned by the main overload; the null here only satisfies the out rule.
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList, useSymbolGeometryInInstance, out t);
        }

        /// <summary>
        /// Find intersections method.
        /// </summary>
        /// <param name="oCurve">Geometric element to use.</param>
        /// <param name="oElement">A Revit element.</param>
        /// <param name="oFaces">A list of faces.</param>
        /// <param name="opt">Options.</param>
        /// <param name="pointAndElementList">The intersection point and element</param>
        public static List<XYZ> FindIntersectionsMethod(Autodesk.Revit.DB.Curve oCurve, Element oElement, ref List<Face> oFaces, Options opt, ref List<PointAndElement> pointAndElementList, bool useSymbolGeometryInInstance, out Transform t)

        {
            // t is set only by the symbol-geometry branch below, so on return it holds the
            // transform of the last instance processed there unless solid faces came after it.
            t = null;
            // A caller's list is appended to, not cleared, so records from earlier calls stay in
            // front.
            if (pointAndElementList == null)
            {
                pointAndElementList = new List<PointAndElement>();
            }
            if (oFaces == null)
            {
                oFaces = new List<Face>();
            }
            List<XYZ> result = new List<XYZ>();
            // oFaces is replaced by a fresh list here, so on return it holds only this call's
            // faces, one per entry in result and in the same order.
            oFaces = new List<Face>();
            // Geometry is read with the given options; a null GeometryElement yields an empty
            // result.
            GeometryElement gE = oElement.get_Geometry(opt);
            if (gE != null)
            {
                foreach (GeometryObject gO in gE)
                {
                    // Solids placed directly in the element are intersected in model coordinates.
                    if (gO != null && gO is Solid)
                    {
                        Solid gS = gO as Solid;
                        if (gS != null)
                        {
                            if (gS.Faces != null)
                            {
                                FaceArrayIterator fAI = gS.Faces.ForwardIterator();
                                while (fAI.MoveNext())
                                {
                                    // Cleared for each face, which lets a later solid override a
                                    // transform set by an earlier instance.
                                    t = null;
                                    if (fAI.Current is Face)
                                    {
                                        Face f = (Face)fAI.Current;
                                        IntersectionResultArray iRA = null;
                                        // Face.Intersect reports Overlap when the curve meets the
                                        // face; any other result is skipped.
                                        SetComparisonResult sCR = f.Intersect(oCurve, out iRA);
                                        if (sCR == SetComparisonResult.Overlap)
                                        {
                                            // A curve can cross one face more than once, so every
                                            // result in the array is recorded.
                                            IEnumerator iterRA = iRA.GetEnumerator();
                                            while (iterRA.MoveNext())
                                            {
                                                if (iterRA.Current is IntersectionResult)
                                                {
                                                    IntersectionResult iR = (IntersectionResult)iterRA.Current;
                                                    // Results without a point are skipped, keeping the
                                                    // three lists aligned.
                                                    if (iR.XYZPoint != null)
                                                    {
                                                        XYZ xyzPoint = iR.XYZPoint;
                                                        // The three adds stay in step: point, face, and a
                                                        // record whose AdditionalData is the face, which
                                                        // sets its normal when the face is planar.
                                                        result.Add(xyzPoint);
                                                        oFaces.Add(f);
                                                        pointAndElementList.Add(new PointAndElement(xyzPoint, oElement, f));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Family instances expose their geometry through a GeometryInstance, handled
                    // in one of two ways below.
                    if (gO != null && gO is GeometryInstance)
                    {
                        // With useSymbolGeometryInInstance false, the instance geometry is taken
                        // already placed in the model, so the curve is used as given.
                        if (!useSymbolGeometryInInstance)
                        {
                            GeometryElement instanceGE = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(gO);
                            if (instanceGE != null)
                            {
                                foreach (GeometryObject gO1 in instanceGE)
                                {
                                    if (gO1 != null && gO1 is Solid)
                                    {
                                        Solid gS1 = gO1 as Solid;
                                        if (gS1 != null)
                                        {
                                            if (gS1.Faces != null)
                                            {
                                                FaceArrayIterator fAI1 = gS1.Faces.ForwardIterator();
                                                while (fAI1.MoveNext())
                                                {
                                                    if (fAI1.Current is Face)
                                                    {
                                                        Face f = (Face)fAI1.Current;
                                                        IntersectionResultArray iRA = null;
                                                        SetComparisonResult sCR = f.Intersect(oCurve, out iRA);
                                                        if (sCR == SetComparisonResult.Overlap)
                                                        {
                                                            IEnumerator iterRA = iRA.GetEnumerator();
                                                            while (iterRA.MoveNext())
                                                            {
                                                                if (iterRA.Current is IntersectionResult)
                                                                {
                                                                    IntersectionResult iR = (IntersectionResult)iterRA.Current;
                                                                    if (iR.XYZPoint != null)
                                                                    {
                                                                        XYZ xyzPoint = iR.XYZPoint;
                                                                        result.Add(xyzPoint);
                                                                        oFaces.Add(f);
                                                                        pointAndElementList.Add(new PointAndElement(xyzPoint, oElement, f));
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
                        else
                        {
                            t = null;
                            // Otherwise the symbol geometry is in the family's own coordinates, so
                            // the curve is moved there with the inverse of t instead of moving
                            // each face out.
                            GeometryElement symbolGE = GeometryObjectUtils.GetSymbolGeometryElementFromGeometryInstance(gO, ref t);
                            Curve cInverted = null;
                            if (oCurve.IsBound)
                            {
                                // A bound curve is rebuilt as the straight segment between its
                                // mapped end points, so only those two points are carried over.
                                cInverted = LineUtils.NewLineBound(t.Inverse.OfPoint(NordeMex.Geometry.CurveUtils.GetEndPoint(oCurve, 0)), t.Inverse.OfPoint(NordeMex.Geometry.CurveUtils.GetEndPoint(oCurve, 1)));
                            }
                            else
                            {
                                // An unbound curve is rebuilt from its point at parameter 0 and
                                // its direction, which requires it to be a Line.
                                cInverted = LineUtils.NewLineUnbound(t.Inverse.OfPoint(oCurve.Evaluate(0.0, false)), t.Inverse.OfVector((oCurve as Line).Direction));
                            }

                            if (symbolGE != null)
                            {
                                foreach (GeometryObject gO1 in symbolGE)
                                {
                                    if (gO1 is Solid)
                                    {
                                        Solid gS1 = (Solid)gO1;
                                        if (gS1.Faces != null)
                                        {
                                            FaceArrayIterator fAI1 = gS1.Faces.ForwardIterator();
                                            while (fAI1.MoveNext())
                                            {
                                                if (fAI1.Current is Face)
                                                {
                                                    Face f = (Face)fAI1.Current;
                                                    IntersectionResultArray iRA = null;
                                                    // Intersections are found against the mapped curve
                                                    // in symbol coordinates.
                                                    SetComparisonResult sCR = f.Intersect(cInverted, out iRA);
                                                    if (sCR == SetComparisonResult.Overlap)
                                                    {
                                                        IEnumerator iterRA = iRA.GetEnumerator();
                                                        while (iterRA.MoveNext())
                                                        {
                                                            if (iterRA.Current is IntersectionResult)
                                                            {
                                                                IntersectionResult iR = (IntersectionResult)iterRA.Current;
                                                                if (iR.XYZPoint != null)
                                                                {
                                                                    XYZ xyzPoint = iR.XYZPoint;
                                                                    // Each hit is mapped back with t so results are in
                                                                    // model coordinates, e.g. a translation by (10,0,0)
                                                                    // turns a local hit at (1,2,0) into (11,2,0); the
                                                                    // face recorded beside it, and its normal, stay in
                                                                    // symbol coordinates.
                                                                    result.Add(t.OfPoint(xyzPoint));
                                                                    oFaces.Add(f);
                                                                    pointAndElementList.Add(new PointAndElement(t.OfPoint(xyzPoint), oElement, f));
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
            }

            // Points are in the order found: by geometry object, then face, then intersection
            // result.
            return result;
        }
    }
    /// <summary>
    /// The point and element by direction comparer.
    /// </summary>
    public class PointAndElementByDirectionComparer : IComparer<PointAndElement>
    {
        private NordeMex.Geometry.Comparers.XYZ_ByDirectionComparer _xyzComparer;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <param name="doc">A document.</param>
        public PointAndElementByDirectionComparer(Autodesk.Revit.DB.XYZ direction, Autodesk.Revit.DB.Document doc)
        {
            // The direction and document are passed straight to the XYZ comparer, which holds all
            // the ordering logic.
            _xyzComparer = new NordeMex.Geometry.Comparers.XYZ_ByDirectionComparer(direction, doc);
        }

        /// <summary>
        /// Compare method.
        /// </summary>
        /// <param name="x">PointAndElement set 1</param>
        /// <param name="y">PointAndElement set 2</param>
        public int Compare(PointAndElement x, PointAndElement y)
        {
            try
            {
                // Only the points are compared, so elements and additional data play no part in
                // the order.
                return _xyzComparer.Compare(x.Point, y.Point);
            }
            catch
            {
            }
            // Any exception, for instance from a null record, makes the pair count as equal.
            return 0;
        }
    }
}
