using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Picks for the virtual grid: a wall by a point picked in the view, for when the wall can't be
    /// picked itself.
    /// </summary>
    public static class VGSelectionUtilities
    {
        public static Wall PickWallByPoint(UIDocument uiDoc, double z)
        {
            XYZ pickedPoint;
            return PickWallByPoint(uiDoc, z, out pickedPoint);
        }

        public static Wall PickWallByPoint(UIDocument uiDoc, double z, string caption)
        {
            XYZ pickedPoint;
            return PickWallByPoint(uiDoc, z, out pickedPoint, caption);
        }

        /// <summary>
        /// The wall nearest in plan to the picked point (at most its width plus a foot away) among
        /// the walls that reach height z; null where the pick is cancelled or no wall is near.
        /// </summary>
        public static Wall PickWallByPoint(UIDocument uiDoc, double z, out XYZ pickedPoint, string caption = "")
        {
            pickedPoint = null;
            try
            {
                if (string.IsNullOrEmpty(caption))
                    caption = Tallenex.Mui.Localization.GetString("messageSelectWall");
                pickedPoint = uiDoc.Selection.PickPoint(caption);
                if (pickedPoint == null)
                    return null;
                XYZ flat = new XYZ(pickedPoint.X, pickedPoint.Y, 0);
                return new FilteredElementCollector(uiDoc.Document).OfClass(typeof(Wall)).Cast<Wall>()
                    .Where(w => w.Location is LocationCurve)
                    .Where(w =>
                    {
                        BoundingBoxXYZ bb = w.get_BoundingBox(null);
                        return bb == null || (bb.Min.Z <= z && z <= bb.Max.Z);
                    })
                    .Select(w => new { w, d = DistanceInPlan((w.Location as LocationCurve).Curve, flat) })
                    .Where(a => a.d <= a.w.Width / 2 + 1)
                    .OrderBy(a => a.d)
                    .Select(a => a.w)
                    .FirstOrDefault();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" PickWallByPoint()  ", ex);
            }
            return null;
        }

        private static double DistanceInPlan(Curve curve, XYZ flatPoint)
        {
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            XYZ ab = new XYZ(b.X - a.X, b.Y - a.Y, 0);
            XYZ ap = new XYZ(flatPoint.X - a.X, flatPoint.Y - a.Y, 0);
            double len2 = ab.DotProduct(ab);
            double t = len2 <= 0 ? 0 : Math.Max(0, Math.Min(1, ap.DotProduct(ab) / len2));
            return (ap - ab * t).GetLength();
        }
    }
}
