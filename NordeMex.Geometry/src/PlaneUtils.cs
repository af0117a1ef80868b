/*
 * Creates and tests Revit planes. It builds sketch planes, reference planes and plain `Plane`
 * objects, and checks whether points or lines lie in a plane using dot products against a fixed
 * 0.001 tolerance. It also compares how far points lie from a plane and measures the distance or
 * vector between two planes. `CreateAndAssignNewWorkplaneTransaction` opens the transaction that
 * `CreateAndAssignNewWorkplane` needs in order to change the model. Most failures become null,
 * false, -1 or the input plane rather than exceptions.
 */
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using System;
using System.Linq;

namespace NordeMex.Geometry
{
    public class PlaneUtils
    {
        /// <summary>
        /// Returns null instead of throwing when Revit cannot create the sketch plane, so callers
        /// must check the result.
        /// </summary>
        public static Autodesk.Revit.DB.SketchPlane NewSketchPlane(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Plane plane)
        {
            Autodesk.Revit.DB.SketchPlane sketchPlane = null;
            try
            {
                sketchPlane = Autodesk.Revit.DB.SketchPlane.Create(doc, plane);
            }
            catch
            {
                sketchPlane = null;
            }
            return sketchPlane;
        }

        public static Autodesk.Revit.DB.Plane GetPlane(Autodesk.Revit.DB.CurveLoop curveLoop)
        {
            try
            {
                // Any exception Revit throws, for example for a loop that does not define one
                // plane, is logged and becomes null.
                return curveLoop.GetPlane();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetPlane(CurveLoop curveLoop)  ", ex);
            }
            return null;
        }

        public static bool IsPointCloserToPlaneThen(Autodesk.Revit.DB.Plane plane, Autodesk.Revit.DB.XYZ p0, Autodesk.Revit.DB.XYZ p1)
        {
            try
            {
                // Null arguments fall through to false, the same answer as when `p1` is closer.
                if (plane != null && p0 != null && p1 != null)
                {
                    Autodesk.Revit.DB.XYZ pPla0 = ProjectionUtils.PointProjectionOnPlane(plane, p0);
                    Autodesk.Revit.DB.XYZ pPla1 = ProjectionUtils.PointProjectionOnPlane(plane, p1);
                    double dist0 = p0.DistanceTo(pPla0);
                    double dist1 = p1.DistanceTo(pPla1);
                    // Ties within `DoubleUtilities` tolerance count as closer. For example,
                    // distances 2 and 3 give true, distances 3 and 2 give false, and distances 2
                    // and 2 give true.
                    if (dist0 < dist1 || DoubleUtilities.IsDoublesEqual(dist0,dist1))
                        return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" bool IsPointCloserToPlaneThen(Plane plane, XYZ p0, XYZ p1)  ", ex);
            }
            return false;
        }

        public static bool LineLiesOnThePlane(Autodesk.Revit.DB.XYZ n, Autodesk.Revit.DB.XYZ p, Autodesk.Revit.DB.XYZ la, Autodesk.Revit.DB.XYZ lb)
        {
            // `d1` works out to (p - la)·n, the offset of `la` from the plane, and `val` is how
            // far the segment rises along `n`. Both must be near zero. The tolerance is in units
            // of \|n\|, so it is a length only when `n` has unit length.
            double d = -p.DotProduct(n);
            double d1 = -d - la.DotProduct(n);
            double val = (lb - la).DotProduct(n);

            // Example: n=(0,0,1), p=(0,0,5), la=(1,0,5), lb=(3,2,5) gives d1=0 and val=0, so the
            // line lies on the plane.
            if (Math.Abs(val) < 0.001 & Math.Abs(d1) < 0.001)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool LineLiesOnThePlane(Autodesk.Revit.DB.Plane plane, Autodesk.Revit.DB.Curve curve)
        {
            // Same test as the vector overload, using the plane's origin and normal and the
            // curve's two endpoints. Only the endpoints are checked, so a curved curve is judged
            // by them alone.
            Autodesk.Revit.DB.XYZ la = CurveUtils.GetEndPoint(curve,0);
            Autodesk.Revit.DB.XYZ lb = CurveUtils.GetEndPoint(curve, 1);
            double d = -plane.Origin.DotProduct(plane.Normal);
            double d1 = -d - la.DotProduct(plane.Normal);
            double val = (lb - la).DotProduct(plane.Normal);

            if (Math.Abs(val) < 0.001 & Math.Abs(d1) < 0.001)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsTheSamePlane(Autodesk.Revit.DB.XYZ n1, Autodesk.Revit.DB.XYZ p1,
            Autodesk.Revit.DB.XYZ n2, Autodesk.Revit.DB.XYZ p2)
        {
            // Normals are compared by distance, so a plane with the opposite normal (distance 2)
            // is not the same plane. When the normals match, a point of the second plane must lie
            // on the first.
            if (n1.DistanceTo(n2) < 0.001 && PointLiesOnThePlane(n1, p1, p2))
            {
                return true;
            }
            return false;
        }

        public static bool PointLiesOnThePlane(Autodesk.Revit.DB.XYZ n, Autodesk.Revit.DB.XYZ p, Autodesk.Revit.DB.XYZ tp)
        {
            // `d1` is (tp - p)·n, the signed offset of `tp` from the plane. For example,
            // n=(0,0,1), p=(0,0,0), tp=(4,4,0.0005) gives 0.0005, which counts as on the plane.
            double d = -p.DotProduct(n);
            double d1 = tp.DotProduct(n) + d;
            if (Math.Abs(d1) < 0.001)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a new plane at the origin of "plane" with the orientation of "createPlaneBy".
        /// XVec and YVec of Result plane are taken from "plane" XVec and YVec projected onto "createPlaneBy"
        /// </summary>
        /// <param name="createPlaneBy"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Plane CreatePlaneLike(Autodesk.Revit.DB.Plane createPlaneBy, Autodesk.Revit.DB.Plane plane)
        {
            try
            {
                if (createPlaneBy != null && plane != null)
                {
                    Autodesk.Revit.DB.XYZ origin = createPlaneBy.Origin;

                    // Points 10 units along `plane`'s axes from `createPlaneBy`'s origin are
                    // projected onto `createPlaneBy`. The vectors from that origin to the
                    // projections become the new axes, and the new origin is `plane.Origin`.
                    Autodesk.Revit.DB.XYZ pt1 = origin + plane.XVec * 10;
                    Autodesk.Revit.DB.XYZ pt2 = origin + plane.YVec * 10;

                    Autodesk.Revit.DB.XYZ pt1Projected = ProjectionUtils.PointProjectionOnPlane(createPlaneBy, pt1);
                    Autodesk.Revit.DB.XYZ pt2Projected = ProjectionUtils.PointProjectionOnPlane(createPlaneBy, pt2);

                    return new Autodesk.Revit.DB.Plane(
                                                        VectorUtils.GetVector(origin, pt1Projected),
                                                        VectorUtils.GetVector(origin, pt2Projected),
                                                        plane.Origin
                                                        );
                }
            }
            catch
            {
            }

            // When either argument is null or construction throws, the first argument is returned
            // unchanged instead of null.
            return createPlaneBy;
        }

        public static Autodesk.Revit.DB.Plane GetPlane(Autodesk.Revit.DB.Face face)
        {
            try
            {
                // Only planar faces carry a single normal and origin; other face types give null.
                if (face != null && face is Autodesk.Revit.DB.PlanarFace)
                {
                    Autodesk.Revit.DB.PlanarFace pf = face as Autodesk.Revit.DB.PlanarFace;
                    return new Autodesk.Revit.DB.Plane(pf.Normal, pf.Origin);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns middle point of the reference plane object
        /// </summary>
        /// <param name="rp"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetMiddlePointOfPlane(Autodesk.Revit.DB.ReferencePlane rp)
        {
            try
            {
                if (rp != null)
                {
                    // The middle of the line between the bubble end and the free end, which lies
                    // on the reference plane.
                    return PointUtils.GetMiddlePoint(rp.BubbleEnd,rp.FreeEnd);
                }
            }
            catch { }

            return null;
        }

        public static Autodesk.Revit.DB.Plane NewPlane(Autodesk.Revit.Creation.Application appCreate, Autodesk.Revit.DB.XYZ normal, Autodesk.Revit.DB.XYZ origin)
        {
            // Thin pass-through with no error handling, so exceptions reach the caller.
            return appCreate.NewPlane(normal, origin);
        }

        public static double GetDistanceBetweenPlanes(Autodesk.Revit.DB.Plane plane1, Autodesk.Revit.DB.Plane plane2)
        {
            try
            {
                // Measures from `plane2`'s origin to its projection on `plane1`. This is the gap
                // only for parallel planes; otherwise it depends on where that origin lies.
                Autodesk.Revit.DB.XYZ origin = plane2.Origin;
                Autodesk.Revit.DB.XYZ pointOnpla1 = ProjectionUtils.PointProjectionOnPlane(plane1, origin);
                return pointOnpla1.DistanceTo(origin);
            }
            catch
            {

            }
            // -1 marks failure, since a real distance is never negative.
            return -1;
        }

        public static Autodesk.Revit.DB.XYZ GetVectorBetweenPlanes(Autodesk.Revit.DB.Plane plane1, Autodesk.Revit.DB.Plane plane2)
        {
            try
            {
                // Runs the opposite way to `GetDistanceBetweenPlanes`: it projects `plane1`'s
                // origin onto `plane2`, so the vector points from `plane1` toward `plane2`.
                Autodesk.Revit.DB.XYZ origin = plane1.Origin;
                Autodesk.Revit.DB.XYZ pointOnpla2 = ProjectionUtils.PointProjectionOnPlane(plane2, origin);
                return VectorUtils.GetVector(plane1.Origin, pointOnpla2);
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Creates a plane at the "offSet" place from begining of the "host" plane object. the size will get from its endings.
        /// The new plane is parallel the "view" and normally cut the "cutVec"
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="host"></param>
        /// <param name="view"></param>
        /// <param name="offSet"></param>
        /// <param name="cutVec"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.ReferencePlane CreateReferencePlane(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ReferencePlane host, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.XYZ offSet, Autodesk.Revit.DB.XYZ cutVec, string name)
        {
            // Placeholders only; both are overwritten before use.
            Autodesk.Revit.DB.XYZ p0 = new Autodesk.Revit.DB.XYZ();
            Autodesk.Revit.DB.XYZ p1 = new Autodesk.Revit.DB.XYZ();

            try
            {
                Autodesk.Revit.DB.ReferencePlane plane = host;

                // A null host is returned as is, so the method gives null.
                if (plane != null)
                {
                    // Both ends of the host shift by the same offset, so the new plane keeps the
                    // host's extent and direction.
                    p0 = plane.BubbleEnd.Add(offSet);
                    p1 = plane.FreeEnd.Add(offSet);

                    // Uses the family creation object, so it works in a family document; any
                    // failure, including the rename, returns null.
                    plane = doc.FamilyCreate.NewReferencePlane(p0, p1, cutVec, view);
                    plane.Name = name;
                }
                return plane;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Transaction warpper for CreateAndAssignNewWorkplane
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="trName"></param>
        /// <param name="sketchPlaneName"></param>
        public static void CreateAndAssignNewWorkplaneTransaction(Autodesk.Revit.DB.Document doc, string trName, string sketchPlaneName)
        {
            // No exception is caught here; an error from the creation step leaves this method
            // before Commit, and disposing the transaction then rolls it back.
            using (Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(doc, trName))
            {
                tr.Start();
                CreateAndAssignNewWorkplane(doc, sketchPlaneName);
                tr.Commit();
            }
        }

        /// <summary>
        /// Creates new plane (workPlane) at "view" end in the viewDirection and assigns this plane to the after creating sketch plane object to the "view"
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="sketchPlaneName"></param>
        public static void CreateAndAssignNewWorkplane(Autodesk.Revit.DB.Document doc, string sketchPlaneName)
        {
            // The new work plane faces the view direction and passes through the active view's
            // origin. Revit requires an open transaction for the creation and assignment, which
            // the transaction wrapper provides.
            Autodesk.Revit.DB.View view = doc.ActiveView;
            Autodesk.Revit.DB.XYZ origin = view.Origin;
            Autodesk.Revit.DB.XYZ viewDirection = view.ViewDirection;
            Autodesk.Revit.DB.Plane plane = PlaneUtils.NewPlane(doc.Application.Create, viewDirection, origin);
            Autodesk.Revit.DB.SketchPlane sketchPlane = PlaneUtils.NewSketchPlane(doc, plane);
            sketchPlane.Name = sketchPlaneName;
            view.SketchPlane = sketchPlane;
        }

    }
}
