/*
 * Builds Revit FilteredElementCollector instances limited by spatial filters: a point inside
 * element bounding boxes, an axis-aligned outline from two points, a cube around a point, an
 * element's own bounding box, or a given ElementFilter or class. Each method creates a fresh
 * collector on the document, applies the filter (often with WhereElementIsNotElementType) and
 * returns it without collecting, so the query runs only when the caller enumerates it. Most
 * methods catch exceptions, log them through DebugUtils.WriteLine and return null, so callers have
 * to check for null before use.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Holds no state; the methods whose first parameter is marked with this can also be called as
    /// extension methods on Document or Element.
    /// </summary>
    public static class FilteredElementCollectorUtils
    {
        public static FilteredElementCollector GetFilteredElementCollectorByPointContains(Document document, XYZ point )
        {
            try
            {
                // Uses the point-containment filter with no tolerance; the overload further down
                // passes a tolerance through to the same filter.
                BoundingBoxContainsPointFilter oFilter = new BoundingBoxContainsPointFilter(point);

                FilteredElementCollector collector = new FilteredElementCollector(document);

                // WherePasses and WhereElementIsNotElementType change this collector and return
                // it, so ignoring their return value still leaves both filters on the collector
                // returned below.
                collector.WherePasses(oFilter).WhereElementIsNotElementType();

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFilteredElementCollectorByPointContains(Document document, XYZ point)  ", ex);
            }

            return null;
        }

        public static FilteredElementCollector GetFilteredElementCollectorByOutlinePoints(this Document document, XYZ point0, XYZ point1, double distanceUp)
        {
            try
            {
                FilteredElementCollector collector = null;
                XYZ pmin = null;
                XYZ pmax = null;
                // pmin and pmax come back through the ref parameters and become the low and high
                // corners of the outline.
                NordeMex.Geometry.BoundingBoxUtils.ArrangePoints4Outline(document.Application, point0, point1, ref pmin, ref pmax);
                XYZ eCorner = pmin;
                // Only the upper corner is raised by distanceUp; for example pmax = (5, 5, 10)
                // with distanceUp = 3 gives sCorner = (5, 5, 13).
                XYZ sCorner = pmax + XYZ.BasisZ * distanceUp;

                Outline oOutline = new Outline(eCorner, sCorner);
                BoundingBoxIntersectsFilter oFilter = null;
                try
                {
                    // Constructing the filter is tried on its own so that a failure here can be
                    // retried with the raw points before giving up.
                    oFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(oOutline);
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine("  GetFilteredElementCollectorByOutlinePoints - change points  ", ex);
                    collector = null;
                    try
                    {
                        // The fallback ignores the arranged corners, using point1 as the low
                        // corner and point0 raised by distanceUp as the high one; if this also
                        // throws, oFilter stays null and the method returns null.
                        eCorner = point1;
                        sCorner = point0 + XYZ.BasisZ * distanceUp;
                        oOutline = new Outline(eCorner, sCorner);
                        oFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(oOutline);
                    }
                    catch
                    {
                        collector = null;
                    }
                }
                // The collector is created only once a filter exists; with no filter the result is
                // null, the same as when the outer catch runs.
                if (oFilter != null)
                {
                    collector = new FilteredElementCollector(document);

                    collector.WherePasses(oFilter).WhereElementIsNotElementType();
                }
                else
                    return null;

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Outline GetOutline( XYZ point0, XYZ point1, double distanceUp)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Follows the same steps as GetFilteredElementCollectorByOutlinePoints but with no
        /// vertical extension: the box spans exactly the two points, and the fallback uses point1
        /// as the low corner and point0 as the high one.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByOutlinePointsVertical(this Document document, XYZ point0, XYZ point1)
        {
            try
            {
                FilteredElementCollector collector = null;
                XYZ pmin = null;
                XYZ pmax = null;
                NordeMex.Geometry.BoundingBoxUtils.ArrangePoints4Outline(document.Application, point0, point1, ref pmin, ref pmax);
                XYZ eCorner = pmin;
                XYZ sCorner = pmax;

                Outline oOutline = new Outline(eCorner, sCorner);
                BoundingBoxIntersectsFilter oFilter = null;
                try
                {
                    oFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(oOutline);
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine("  GetFilteredElementCollectorByOutlinePoints - change points  ", ex);
                    collector = null;
                    try
                    {
                        eCorner = point1;
                        sCorner = point0;
                        oOutline = new Outline(eCorner, sCorner);
                        oFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(oOutline);
                    }
                    catch
                    {
                        collector = null;
                    }
                }
                if (oFilter != null)
                {
                    collector = new FilteredElementCollector(document);

                    collector.WherePasses(oFilter).WhereElementIsNotElementType();
                }
                else
                    return null;

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Outline GetOutline( XYZ point0, XYZ point1, double distanceUp)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Searches with the element's own bounding box from get_BoundingBox(null); nothing
        /// excludes the element itself, so it can appear in the results. A null outline from
        /// GetOutline gives null.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(this Element element, bool justNotElementTypes = false)
        {
            try
            {
                Outline outline = NordeMex.Geometry.BoundingBoxUtils.GetOutline(element.get_BoundingBox(null));

                if (outline == null)
                {
                    return null;
                }

                BoundingBoxIntersectsFilter oFilter = new BoundingBoxIntersectsFilter(outline );

                FilteredElementCollector collector = new FilteredElementCollector(element.Document);

                collector.WherePasses(oFilter);

                // With the default false, element types are not filtered out, unlike the point and
                // two-point methods above.
                if (justNotElementTypes )
                {
                    collector.WhereElementIsNotElementType();
                }

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFilteredElementCollectorByBoundingBoxXYZ(Element element)  ", ex);
            }

            return null;
        }

        public static FilteredElementCollector GetFilteredElementCollectorByPointCubic(Document document, XYZ point, double distance = 2.0)
        {
            try
            {
                // Builds a cube of half-width distance around the point; point (10, 5, 0) with
                // distance 2 gives an outline from (8, 3, -2) to (12, 7, 2). Element types are not
                // excluded here.
                XYZ min = new XYZ(point.X - distance, point.Y - distance, point.Z - distance);
                XYZ max = new XYZ(point.X + distance, point.Y + distance, point.Z + distance);
                Outline outline = new Outline(min, max);

                BoundingBoxIntersectsFilter oFilter = new BoundingBoxIntersectsFilter(outline);

                FilteredElementCollector collector = new FilteredElementCollector(document);

                collector.WherePasses(oFilter);

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFilteredElementCollectorByPointCubic(Document document, XYZ point, double distance = 2.0)  ", ex);
            }

            return null;
        }

        public static FilteredElementCollector GetFilteredElementCollectorByPoint(Document document, XYZ point, double distanceUp = 2.0)
        {
            try
            {
                // GetOutline derives the box from the point and distanceUp; a null outline returns
                // null, otherwise GetFilteredElementCollectorByOutline builds the collector.
                Outline outline = NordeMex.Geometry.BoundingBoxUtils.GetOutline(point, distanceUp);

                if (outline == null)
                {
                    return null;
                }

                return GetFilteredElementCollectorByOutline(document, outline);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFilteredElementCollectorByBoundingBoxXYZ(Element element)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Has no try/catch: a null outline returns null, but an exception from the filter or
        /// collector reaches the caller.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByOutline(Document document, Outline bBoxOutline)
        {
            if (bBoxOutline != null)
            {
                BoundingBoxIntersectsFilter oFilter = new BoundingBoxIntersectsFilter(bBoxOutline);

                FilteredElementCollector collector = new FilteredElementCollector(document);

                collector.WherePasses(oFilter);

                return collector;
            }

            return null;
        }

        public static FilteredElementCollector GetFilteredElementCollectorByElementFilter(Document document,
            ElementFilter filter)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // The filter is applied as given and element types are not excluded, so the
                // caller's filter alone decides what passes.
                collector.WherePasses(filter);

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFilteredElementCollectorByElementFilter(Document document, ElementFilter filter)  ", ex);
            }

            return null;
        }

        public static FilteredElementCollector GetFilteredElementCollectorByPointContains( Document document, XYZ point , double tolerance)
        {
            try
            {
                // tolerance goes straight to BoundingBoxContainsPointFilter; everything else
                // matches the tolerance-free overload.
                BoundingBoxContainsPointFilter oFilter = new BoundingBoxContainsPointFilter(point, tolerance );

                FilteredElementCollector collector = new FilteredElementCollector(document);

                collector.WherePasses(oFilter).WhereElementIsNotElementType();

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFilteredElementCollectorByPointContains(Document document, XYZ point)  ", ex);
            }

            return null;
        }

        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(Document document,
            XYZ p0,  XYZ p1 , bool justNotElementTypes = false )
        {

            // No try/catch here either, so exceptions from GetOutline, the filter or the collector
            // propagate; only a null outline yields null.
            Outline outline = NordeMex.Geometry.BoundingBoxUtils.GetOutline(document, p0 , p1 );

            if (outline == null)
            {
                return null;
            }

            BoundingBoxIntersectsFilter oFilter = new BoundingBoxIntersectsFilter(outline);

            FilteredElementCollector collector = new FilteredElementCollector(document);

            collector.WherePasses(oFilter);

            if (justNotElementTypes)
            {
                collector.WhereElementIsNotElementType();
            }

            return collector;
        }

        public static FilteredElementCollector GetFilteredElementCollectorByClass(Document document , Type type)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Only instances are kept, never types; any exception from OfClass, such as for a
                // type it does not accept, is logged and gives null.
                collector.OfClass(type).WhereElementIsNotElementType();

                return collector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }

            return null;
        }
    }
}
