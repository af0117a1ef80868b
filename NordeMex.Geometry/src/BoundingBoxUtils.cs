/*
 * Static helpers that read, build and reshape Revit bounding boxes and outlines. They derive
 * centres and corner points from a BoundingBoxXYZ or an element's box, build Outline objects from
 * points, curves or a vertical offset, and move corners along a vector to stretch a box. Most
 * readers wrap the Revit call in try/catch, log through DebugUtils and return null, so callers
 * must check for null rather than catch. The two-point GetOutline overload orders its corners
 * through ArrangePoints4Outline first, and the vector-less Expand3 derives its directions and
 * hands them to the vector overload. ExpandBBox and the BoundingBoxXYZ Expand overloads change the
 * passed object in place rather than returning a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.DebugUtilities;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using NordeMex.Utilities;

namespace NordeMex.Geometry
{
    public static class BoundingBoxUtils
    {
        /// <summary>
        /// Returns only the plan centre and drops Z; e.g. Min (2,4,0) and Max (6,10,9) give (4,7).
        /// There is no null check, so a null box throws to the caller.
        /// </summary>
        public static UV GetCenterPoint(BoundingBoxXYZ box)
        {
            return new UV(
                 (box.Max.X - box.Min.X) / 2.0 + box.Min.X,
                 (box.Max.Y - box.Min.Y) / 2.0 + box.Min.Y);
        }

        /// <summary>
        /// Copies the box's two corners into an Outline; any exception, including the one from a
        /// null box, is logged and becomes a null result.
        /// </summary>
        public static Outline GetOutline(BoundingBoxXYZ boundingBox)
        {
            try
            {
                return new Outline(boundingBox.Min, boundingBox.Max);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(
                    " GetOutline(BoundingBoxXYZ boundingBox)  ",
                    e);
            }
            return null;
        }

        /// <summary>
        /// Extension overload giving the full 3D midpoint, e.g. Min (0,0,0) and Max (4,2,6) give
        /// (2,1,3). A null box returns null without logging.
        /// </summary>
        public static XYZ GetBoundingBoxMidPoint(this BoundingBoxXYZ oBoundingBoxXYZ)
        {
            try
            {
                if (oBoundingBoxXYZ == null)
                    return null;
                return (oBoundingBoxXYZ.Min + oBoundingBoxXYZ.Max)/2.0;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(
                    " GetBoundingBoxMidPoint(BoundingBoxXYZ oBoundingBoxXYZ)  ",
                    e);
            }
            return null;
        }

        public static BoundingBoxXYZ GetBoundingBox(Element element)
        {
            try
            {
                // A null view asks Revit for the element's model box rather than a view-specific
                // one; a null result from Revit is passed straight through.
                return element.get_BoundingBox(null);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetBoundingBox( Element  element)  ", e);
            }
            return null;
        }

        public static XYZ GetBoundingBoxMidPoint(Element element)
        {
            try
            {
                // Feeds the element's model box to the extension overload, so an element with no
                // box yields null through that overload's null check rather than through an
                // exception.
                var oBoundingBoxXYZ =
                    element.get_BoundingBox(null);
                return GetBoundingBoxMidPoint(oBoundingBoxXYZ);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(
                    "  GetBoundingBoxMidPoint(Element element)  ",
                    e);
            }
            return null;
        }

        public static List<XYZ> GetBoundingBoxPointsOnCurve(
            Element element,
            Curve curve)
        {
            try
            {
                // On success the list holds exactly two entries: the result for the Min corner,
                // then the one for Max, each from ProjectionUtils.GetPointProjected with the
                // curve. A null box fails on the first dereference and gives null after logging.
                var points = new List<XYZ>();
                var oBoundingBoxXYZ =
                    element.get_BoundingBox(null);
                points.Add(
                    ProjectionUtils.GetPointProjected(
                        curve,
                        oBoundingBoxXYZ.Min));
                points.Add(
                    ProjectionUtils.GetPointProjected(
                        curve,
                        oBoundingBoxXYZ.Max));
                return points;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(
                    " GetBoundingBoxPointsOnCurve(Element element, Curve curve)  ",
                    e);
            }
            return null;
        }

        public static XYZ GetBoundingBoxUpperLeftPoint(Element element, View view)
        {
            try
            {
                // The box is the one seen in the given view. The result takes Min X, Max Y and Min
                // Z, so Min (1,2,0) and Max (5,8,3) give (1,8,0).
                var oBoundingBoxXYZ = element.get_BoundingBox(
                    view);
                return new XYZ(
                    oBoundingBoxXYZ.Min.X,
                    oBoundingBoxXYZ.Max.Y,
                    oBoundingBoxXYZ.Min.Z);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(
                    "  GetBoundingBoxUpperLeftPoint(Element element, View  view)  ",
                    e);
            }
            return null;
        }

        #region SectionBox function

        /// <summary>
        /// GetSectionBox
        /// </summary>
        /// <param name="view3d"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetSectionBox(View3D view3d)
        {
            try
            {
                // A null view and a failed call both come back as null, with nothing logged, so
                // callers cannot tell them apart.
                if (view3d != null)
                    return view3d.GetSectionBox();
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// SetSectionBox
        /// </summary>
        /// <param name="view3d"></param>
        /// <returns></returns>
        public static bool SetSectionBox(
            ref View3D view3d,
            BoundingBoxXYZ boundingBoxXYZ)
        {
            try
            {
                // Any exception thrown by the call, including the one for a null view, is reported
                // as false rather than rethrown.
                view3d.SetSectionBox(boundingBoxXYZ);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Outline function

        /// <summary>
        /// Gets the outline from points.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns></returns>
        public static Outline GetOutlineFromPoints(params XYZ[] points)
        {

            try
            {
                // At least two points are needed, so null, empty or single-point input yields
                // null. The first two points seed the outline, and each later point grows it
                // through AddPoint. Exceptions are swallowed and also give null.
                if (points != null && points.Length > 1)
                {
                    var newOutline = new Outline(points[0], points[1]);
                    if (points.Length > 2)
                    {
                        for (int i = 2; i < points.Length; i++)
                        {
                            newOutline.AddPoint(points[i]);
                        }
                    }
                    return newOutline;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// GetOutline
        /// </summary>
        /// <param name="newProfile"></param>
        /// <returns></returns>
        public static Outline GeOutline(CurveArray newProfile)
        {
            // Stays null for an empty profile, and that null is what the method returns.
            Outline oOutline = null;
            foreach (Curve oCurveElement in newProfile)
            {
                if (oOutline == null)
                {
                    // The first curve's two end points seed the outline, so AddPoint always has an
                    // existing outline to grow.
                    oOutline = new Outline(
                        CurveUtils.GetEndPoint(
                            oCurveElement,
                            0),
                        CurveUtils.GetEndPoint(
                            oCurveElement,
                            1));
                }

                // Tessellated points lie along each curve, so curved segments widen the outline
                // past their end points. This also runs for the seeding curve.
                foreach (var point in oCurveElement.Tessellate())
                {
                    oOutline.AddPoint(
                        point);
                }

            }
            return oOutline;
        }

        /// <summary>
        /// arrange points to create Outline.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="point0"></param>
        /// <param name="point1"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        public static void ArrangePoints4Outline(Application app, XYZ point0, XYZ point1, ref XYZ p0, ref XYZ p1)
        {
            // Points that agree in X and Y within 0.001 become a vertical pair at point0's X and
            // Y, with the lower Z in p0; e.g. (1,1,5) and (1.0005,1,2) give p0 (1,1,2) and p1
            // (1,1,5).
            if (Math.Abs(point0.X - point1.X) < 0.001 && Math.Abs(point0.Y - point1.Y) < 0.001)
            {
                p0 = new XYZ(point0.X, point0.Y, point0.Z);
                p1 = new XYZ(point0.X, point0.Y, point1.Z);
                if (point0.Z > point1.Z)
                {
                    p0 = new XYZ(point0.X, point0.Y, point1.Z);
                    p1 = new XYZ(point0.X, point0.Y, point0.Z);
                }
                return;
            }

            // Pairs each input's plan position with both Z values to give four anchor points, and
            // builds an unbounded X-direction line through each.
            var xYZ2D0 = new XYZ(point0.X, point0.Y, point0.Z);
            var xYZ2D1 = new XYZ(point0.X, point0.Y, point1.Z);
            var xYZ2D2 = new XYZ(point1.X, point1.Y, point1.Z);
            var xYZ2D3 = new XYZ(point1.X, point1.Y, point0.Z);

            var creator = app.Create;
            var line0 = LineUtils.NewLineUnbound(xYZ2D0, XYZ.BasisX);
            var line1 = LineUtils.NewLineUnbound(xYZ2D1, XYZ.BasisX);
            var line2 = LineUtils.NewLineUnbound(xYZ2D2, XYZ.BasisX);
            var line3 = LineUtils.NewLineUnbound(xYZ2D3, XYZ.BasisX);
            List<XYZ> list = new List<XYZ>();
            // Each input is passed against all four lines, giving eight candidates in a fixed
            // order: point0's four results, then point1's four.
            list.Add(ProjectionUtils.GetPointProjected(line0, point0));
            list.Add(ProjectionUtils.GetPointProjected(line1, point0));
            list.Add(ProjectionUtils.GetPointProjected(line2, point0));
            list.Add(ProjectionUtils.GetPointProjected(line3, point0));

            list.Add(ProjectionUtils.GetPointProjected(line0, point1));
            list.Add(ProjectionUtils.GetPointProjected(line1, point1));
            list.Add(ProjectionUtils.GetPointProjected(line2, point1));
            list.Add(ProjectionUtils.GetPointProjected(line3, point1));

            // Rounding to five decimals keeps floating noise from deciding ties. The candidate
            // lowest by X, then Y, then Z becomes p0.
            var oList = list
                .OrderBy(item => Math.Round(item.X, 5))
                .ThenBy(item => Math.Round(item.Y, 5))
                .ThenBy(item => Math.Round(item.Z, 5));

            var newPoint0 = oList.First();
            p0 = newPoint0;

            // p1 is the candidate farthest from p0. OrderByDescending is stable, so tied distances
            // go to the earlier candidate in list order.
            var p1s = list.Select(item => new { item, dist = newPoint0.DistanceTo(item) }).OrderByDescending(a => a.dist).Select(a => a.item);
            p1 = p1s.First();
        }

        /// <summary>
        /// GetOutline
        /// </summary>
        /// <param name="point"></param>
        /// <param name="distanceUp"></param>
        /// <returns></returns>
        public static Outline GetOutline(XYZ point, double distanceUp)
        {
            try
            {
                var point1 = point + distanceUp * XYZ.BasisZ;
                // A negative distanceUp puts point1 below point, and the swap keeps the lower
                // point first; e.g. Z 10 with distanceUp -3 gives corners at Z 7 and 10.
                if (point.Z > point1.Z)
                {
                    XYZ temp = point;
                    point = point1;
                    point1 = temp;
                }
                return new Outline(point, point1);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(
                    "  GetOutline(XYZ point, double distanceUp)  ",
                    e);
            }
            return null;
        }

        /// <summary>
        /// GetOutline
        /// </summary>
        /// <param name="document"></param>
        /// <param name="point0"></param>
        /// <param name="point1"></param>
        /// <returns></returns>
        public static Outline GetOutline(Document document, XYZ point0, XYZ point1)
        {
            try
            {
                XYZ p0 = null, p1 = null;
                // The corners are ordered by ArrangePoints4Outline before the outline is built.
                // Any failure, such as a null point, is logged and null is returned.
                ArrangePoints4Outline(document.Application, point0, point1, ref p0, ref p1);
                return new Outline(p0, p1);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetOutline(Document document, XYZ point0, XYZ point1)  ",
                   e);
            }
            return null; ;
        }
        #endregion

        #region BoundingBox function
        public static void ExpandBBoxTwoTimes(ref Outline outline, XYZ expandVector, Instance instance = null)
        {
            // A null outline or vector leaves the reference untouched.
            if (outline == null || expandVector == null)
                return;
            // dist is twice the outline's Y extent, because top shares Min's X and Z and takes
            // Max's Y; e.g. Min (0,0,0) and Max (4,3,5) give dist 6.
            XYZ top = new XYZ(outline.MinimumPoint.X, outline.MaximumPoint.Y, outline.MinimumPoint.Z);
            var dist = outline.MinimumPoint.DistanceTo(top) * 2.0;

            // For a flat outline (Min and Max at equal Z) only Min moves. Otherwise the corner
            // nearer to a probe placed dist along the vector from the centre moves by vector times
            // dist.
            if (DoubleUtilities.IsDoublesEqual(outline.MinimumPoint.Z, outline.MaximumPoint.Z))
            {
                outline.MinimumPoint = outline.MinimumPoint + expandVector * dist;
            }
            else
            {
                var center = (outline.MinimumPoint + outline.MaximumPoint) / 2.0;
                var probe = center + expandVector * dist;
                if (outline.MinimumPoint.DistanceTo(probe) < outline.MaximumPoint.DistanceTo(probe))
                    outline.MinimumPoint = outline.MinimumPoint + expandVector * dist;
                else
                    outline.MaximumPoint = outline.MaximumPoint + expandVector * dist;
            }

            try
            {
                // Rebuilds the outline as a thin slab: X and Y come from the moved corners, and Z
                // runs from mid-height to 0.1 above it. If Revit reports the slab empty or
                // construction throws, the moved outline is kept.
                var m = (outline.MaximumPoint + outline.MinimumPoint) / 2.0;
                var newOutline = new Outline(new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, m.Z), new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, (m + XYZ.BasisZ * 0.1).Z));
                if (!newOutline.IsEmpty)
                    outline = newOutline;
            }
            catch
            {
            }
        }

        public static void ExpandBBox(Outline outline, XYZ expandVector, double lengthenDistance)
        {

            // Only one corner moves: the one closer to a probe 10 units from the centre along
            // expandVector. With centre (0,0,0) and vector (1,0,0), the probe (10,0,0) is nearer
            // Max (2,2,2) than Min (-2,-2,-2), so Max moves.
            var center = (outline.MinimumPoint + outline.MaximumPoint) / 2.0;
            var probe = center + expandVector * 10;
            if (outline.MinimumPoint.DistanceTo(probe) < outline.MaximumPoint.DistanceTo(probe))
                outline.MinimumPoint = outline.MinimumPoint + expandVector * lengthenDistance;
            else
                outline.MaximumPoint = outline.MaximumPoint + expandVector * lengthenDistance;
        }

        public static void Expand(BoundingBoxXYZ bbox, XYZ expandVector, double lengthenDistance)
        {
            // Same corner choice as ExpandBBox, applied in place to a BoundingBoxXYZ.
            var center = (bbox.Min + bbox.Max) / 2.0;
            var probe = center + expandVector * 10;
            if (bbox.Min.DistanceTo(probe) < bbox.Max.DistanceTo(probe))
                bbox.Min = bbox.Min + expandVector * lengthenDistance;
            else
                bbox.Max = bbox.Max + expandVector * lengthenDistance;
        }

        public static void Expand(XYZ Min, XYZ Max, XYZ expandVector, double lengthenDistance)
        {
            var center = (Min + Max) / 2.0;
            var probe = center + expandVector * 10;
            if (Min.DistanceTo(probe) < Max.DistanceTo(probe))
                Min = Min + expandVector * lengthenDistance;
            else
                Max = Max + expandVector * lengthenDistance;
        }


        /// <summary>
        /// Moves both corners in two passes. In the first pass, the corner nearer the expandVector0
        /// probe gets +vector and the other gets -vector. The second pass reverses the test, so
        /// when Max is nearer the expandVector1 probe, Max takes +vector.
        /// </summary>
        public static void Expand3(this BoundingBoxXYZ bbox, XYZ expandVector0, XYZ expandVector1, double lengthenDistance)
        {
            var center = (bbox.Min + bbox.Max) / 2.0;
            var probe = center + expandVector0 * 10;
            if (bbox.Min.DistanceTo(probe) < bbox.Max.DistanceTo(probe))
            {
                bbox.Min = bbox.Min + expandVector0 * lengthenDistance;
                bbox.Max = bbox.Max + expandVector0.Negate() * lengthenDistance;
            }
            else
            {
                bbox.Min = bbox.Min + expandVector0.Negate() * lengthenDistance;
                bbox.Max = bbox.Max + expandVector0 * lengthenDistance;
            }
            // Recomputed from the corners as the first pass left them.
            center = (bbox.Min + bbox.Max) / 2.0;
            probe = center + expandVector1 * 10;
            if (bbox.Max.DistanceTo(probe) < bbox.Min.DistanceTo(probe))
            {
                bbox.Max = bbox.Max + expandVector1 * lengthenDistance;
                bbox.Min = bbox.Min + expandVector1.Negate() * lengthenDistance;
            }
            else
            {
                bbox.Max = bbox.Max + expandVector1.Negate() * lengthenDistance;
                bbox.Min = bbox.Min + expandVector1 * lengthenDistance;
            }
        }

        public static void FixBBoxMinMax(ref XYZ min, ref XYZ max)
        {

            // Revit reports an Outline empty when some coordinate of min exceeds max. Only then
            // are min and max rebuilt component-wise, e.g. min (5,0,3) and max (1,4,2) become
            // (1,0,2) and (5,4,3). A valid pair is left as it is.
            var outline = new Outline(min, max);
            if (outline.IsEmpty)
            {
                XYZ xYZ2D0 = new XYZ(min.X, min.Y, min.Z);
                XYZ xYZ2D2 = new XYZ(max.X, max.Y, max.Z);

                min = new XYZ(new[] { xYZ2D0.X, xYZ2D2.X }.Min(),
                            new[] { xYZ2D0.Y, xYZ2D2.Y }.Min(),
                            new[] { xYZ2D0.Z, xYZ2D2.Z }.Min());
                max = new XYZ(new[] { xYZ2D0.X, xYZ2D2.X }.Max(),
                            new[] { xYZ2D0.Y, xYZ2D2.Y }.Max(),
                            new[] { xYZ2D0.Z, xYZ2D2.Z }.Max());

            }
        }

        public static void Expand3(BoundingBoxXYZ bbox, double lengthenDistance)
        {
            // Derives unit directions from the centre to each corner and passes them to the vector
            // overload; e.g. Min (0,0,0) and Max (2,2,2) give (-1,-1,-1)/√3 and (1,1,1)/√3.
            var center = (bbox.Min + bbox.Max) / 2;
            var expandVector0 = (bbox.Min - center).Normalize();
            var expandVector1 = (bbox.Max - center).Normalize();
            Expand3(bbox, expandVector0, expandVector1, lengthenDistance);
        }

        public static BoundingBoxXYZ GetBoundingBoxWithoutLabel(Element  viewPort, View view = null)
        {

            try
            {
                // For a Viewport, GetBoxOutline gives the viewport box without its title label,
                // and its corners are wrapped in a new BoundingBoxXYZ. Any other element fails the
                // cast, throws inside the try, and falls through to get_BoundingBox with the given
                // view. Null input returns null.
                if (viewPort != null)
                {
                    var oVPort = viewPort as Viewport;
                    var box = oVPort.GetBoxOutline();
                    return new BoundingBoxXYZ { Min = box.MinimumPoint, Max = box.MaximumPoint };
                }
            }
            catch
            {

            }

            return viewPort != null ? viewPort.get_BoundingBox(view) : null;

        }
        #endregion
    }
}
