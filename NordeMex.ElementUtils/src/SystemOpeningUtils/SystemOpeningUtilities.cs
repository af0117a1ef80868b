/*
 * Measures rectangular openings and finds a location point for them, from either a Revit Opening's
 * two-point BoundaryRect or an Outline box. Height is the Z difference of two corner points, and
 * width is the length of their difference vector after PointUtils.GetXYZWithZ(…, 0). The location
 * point adds half that vector to the lower corner. For a Floor host, the Outline corners are first
 * mapped through the inverse of FloorUtils.GetFloorTransformToWallPossiton. Every method swallows
 * exceptions, so callers see zeros or null instead of errors.
 */
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using System;

namespace NordeMex.ElementUtils.SystemOpeningUtils
{
    public class SystemOpeningUtilities
    {
        /// <summary>
        /// Both refs are zeroed first, so a null opening, a non-rectangular one or a thrown
        /// exception leaves 0. A failure after Height is assigned leaves Height set but Width at 0.
        /// </summary>
        public static void GetWidthAndHeight(Autodesk.Revit.DB.Opening opening, ref Double Width, ref Double Height)
        {
            Width = 0;
            Height = 0;
            try
            {
                if (opening != null && opening.IsRectBoundary == true)
                {
                    var pts = opening.BoundaryRect;
                    Autodesk.Revit.DB.XYZ pt1 = opening.BoundaryRect[0];
                    Autodesk.Revit.DB.XYZ pt2 = opening.BoundaryRect[1];
                    // BoundaryRect[0] and [1] are the two corners of a rectangular opening. Height
                    // keeps its sign, so it is positive only when corner [1] lies above corner
                    // [0].
                    Height = pt2.Z - pt1.Z;
                    // Worked example: if the GetXYZWithZ call turns a difference of (3, 4, 2.5)
                    // into (3, 4, 0), Width is 5, the horizontal run between the corners.
                    var wid = PointUtils.GetXYZWithZ(pt2.Subtract(pt1), 0);
                    Width = wid.GetLength();
                }
            }
            catch
            {
            }
        }
        public static void GetWidthAndHeight(Autodesk.Revit.DB.Outline openingOutline, Autodesk.Revit.DB.HostObject frameHost, ref Double Width, ref Double Height)
        {
            Width = 0;
            Height = 0;
            try
            {
                if (openingOutline != null && openingOutline.IsEmpty == false)
                {
                    if (frameHost is Autodesk.Revit.DB.Floor)
                    {
                        // For floors, height and width are measured in the local frame reached
                        // through the inverse transform, not along model axes.
                        var floorTransFrm = FloorUtils.GetFloorTransformToWallPossiton(frameHost as Autodesk.Revit.DB.Floor);
                        var iTransFrm = floorTransFrm.Inverse;

                        Autodesk.Revit.DB.XYZ pt2 = iTransFrm.OfPoint(openingOutline.MaximumPoint);
                        Autodesk.Revit.DB.XYZ pt1 = iTransFrm.OfPoint(openingOutline.MinimumPoint);

                        // A transformed min and max need not still hold the smallest and largest
                        // coordinates, so both go by ref to BoundingBoxUtils.FixBBoxMinMax before
                        // any difference is taken. Math.Abs below also keeps both results
                        // non-negative.
                        Geometry.BoundingBoxUtils.FixBBoxMinMax(ref pt1, ref pt2);

                        Height = Math.Abs(pt2.Z - pt1.Z);

                        var wid = PointUtils.GetXYZWithZ(pt2.Subtract(pt1), 0);

                        Width = Math.Abs(wid.GetLength());
                    }
                    else
                    {
                        // Other hosts use the outline's model coordinates directly, taking Maximum
                        // minus Minimum without Math.Abs.
                        Height = (openingOutline.MaximumPoint.Z - openingOutline.MinimumPoint.Z);

                        var wid = PointUtils.GetXYZWithZ(openingOutline.MaximumPoint.Subtract(openingOutline.MinimumPoint), 0);
                        Width = wid.GetLength();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null when the opening is null or not rectangular, or when an exception occurs,
        /// so callers must check the result before use.
        /// </summary>
        public static Autodesk.Revit.DB.XYZ GetLocationPoint(Autodesk.Revit.DB.Opening opening)
        {
            Autodesk.Revit.DB.XYZ locationPoint = null;
            try
            {
                if (opening != null && opening.IsRectBoundary == true)
                {
                    var pts = opening.BoundaryRect;
                    Autodesk.Revit.DB.XYZ pt1 = opening.BoundaryRect[0];
                    Autodesk.Revit.DB.XYZ pt2 = opening.BoundaryRect[1];

                    var wid = PointUtils.GetXYZWithZ(pt2.Subtract(pt1), 0);

                    // Half the GetXYZWithZ vector is added to corner [0]. With a zero Z component
                    // the point keeps that corner's elevation, so corners (0,0,0) and (4,0,3) give
                    // (2,0,0).
                    locationPoint = pt1 + wid.Divide(2);
                }
            }
            catch
            {
            }

            return locationPoint;
        }
        public static Autodesk.Revit.DB.XYZ GetLocationPoint(Autodesk.Revit.DB.Outline openingOutline, Autodesk.Revit.DB.HostObject frameHost)
        {
            Autodesk.Revit.DB.XYZ locationPoint = null;
            try
            {
                if (openingOutline != null && openingOutline.IsEmpty == false)
                {

                    if (frameHost is Autodesk.Revit.DB.Floor)
                    {
                        // The transform is used both ways. Its inverse brings the corners into the
                        // local frame where the midpoint is found, and the transform itself maps
                        // that midpoint back to model coordinates.
                        var tra = FloorUtils.GetFloorTransformToWallPossiton(frameHost as Autodesk.Revit.DB.Floor);

                        Autodesk.Revit.DB.XYZ pt2 = tra.Inverse.OfPoint(openingOutline.MaximumPoint);
                        Autodesk.Revit.DB.XYZ pt1 = tra.Inverse.OfPoint(openingOutline.MinimumPoint);

                        Geometry.BoundingBoxUtils.FixBBoxMinMax(ref pt1, ref pt2);

                        var wid = PointUtils.GetXYZWithZ(pt2.Subtract(pt1), 0);

                        locationPoint = pt1 + wid.Divide(2);
                        locationPoint = tra.OfPoint(locationPoint);
                    }
                    else
                    {
                        var wid = PointUtils.GetXYZWithZ(openingOutline.MaximumPoint.Subtract(openingOutline.MinimumPoint), 0);

                        // Non-floor hosts take the midpoint straight from the model-space outline,
                        // anchored at MinimumPoint.
                        locationPoint = openingOutline.MinimumPoint + wid.Divide(2);
                    }
                }
            }
            catch
            {
            }

            return locationPoint;
        }
    }
}
