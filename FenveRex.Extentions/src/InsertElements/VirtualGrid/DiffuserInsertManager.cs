/*
 * Implements IElementInsertion with one placement path per hosting kind. Floor, ceiling and roof
 * placement share AddOnCategory, which collects the instances of one category, lets FindHost
 * choose one and places through AddHosted. Face placement reaches the same two helpers from the
 * temporary floor or the given collector. Callers set Host, TmpFloor and VectorToSpace before
 * placing, and those properties steer the wall and face calls. Hosted variants append to the
 * caller's list only when an instance was made. Errors are logged and swallowed, so a failed cell
 * just yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.InsertElements.VirtualGrid.Elements;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places the elements of a virtual grid (diffusers and their placeholders): free ones at the
    /// point on the level, wall-hosted ones on the grid's wall, floor-, ceiling- and roof-hosted ones
    /// on the host of that category whose plan holds the point and whose top lies nearest to it,
    /// face-based ones on the temporary floor (TmpFloor) or else on a host the collector gives. Must
    /// run inside an open transaction.
    /// </summary>
    public class DiffuserInsertManager : IElementInsertion
    {
        /// <summary>
        /// Read by SpecialGrid.PlaceOnCoords, not here: wall- and face-hosted types go to
        /// AddWallSingle only while it is true.
        /// </summary>
        public bool WallBased { get; set; }
        /// <summary>
        /// Fallback wall for AddWallSingle when no wall is passed.
        /// </summary>
        public Element Host { get; set; }
        public Floor TmpFloor { get; set; }
        /// <summary>
        /// Across the wall into the room: wall-hosted elements are turned to face it.
        /// </summary>
        public XYZ VectorToSpace { get; set; }

        /// <summary>
        /// Returns the placed element instead of adding it to a list. Where no level is given or
        /// found by the point's elevation, the instance is placed by the point alone rather than
        /// skipped.
        /// </summary>
        public InsertedElement AddNoneSingle(Document doc, XYZ point, FamilySymbol fs, int x, int y, Level level)
        {
            try
            {
                if (level == null)
                    level = LevelUtils.GetLevelByElevation(point.Z, true, doc);
                FamilyInstance fi = level == null
                    ? doc.Create.NewFamilyInstance(point, fs, StructuralType.NonStructural)
                    : doc.Create.NewFamilyInstance(point, fs, level, StructuralType.NonStructural);
                if (fi != null)
                    return new InsertedElement(fi, point, x, y);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" AddNoneSingle()  ", ex);
            }
            return null;
        }

        public void AddWallSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Wall wall, XYZ spaceMidPoint, Level level)
        {
            if (wall == null)
                wall = Host as Wall;
            if (wall == null)
                return;
            FamilyInstance fi = AddHosted(doc, fs, wall, point, level);
            if (fi == null)
                return;
            try
            {
                XYZ toSpace = VectorToSpace;
                // A preset VectorToSpace wins; otherwise the plan direction to the space's middle
                // is used. Example: point (0,0,3) and middle (4,0,1) give (4,0,0); a facing of
                // (-1,0,0) gives a dot product of -4, so the instance is flipped.
                if (toSpace == null && spaceMidPoint != null)
                    toSpace = new XYZ(spaceMidPoint.X - point.X, spaceMidPoint.Y - point.Y, 0);
                if (toSpace != null && fi.CanFlipFacing && fi.FacingOrientation.DotProduct(toSpace) < 0)
                    fi.flipFacing();
            }
            catch
            {
            }
            // Reached even where turning failed, so the instance is recorded with its unchanged
            // facing.
            inserted.Add(new InsertedElement(fi, point, x, y));
        }

        public void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, Outline spaceOutline)
        {
            AddOnCategory(doc, fs, inserted, hostDocument, BuiltInCategory.OST_Floors, point, hostPoint, x, y, level);
        }

        public void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, Outline spaceOutline)
        {
            AddOnCategory(doc, fs, inserted, hostDocument, BuiltInCategory.OST_Ceilings, point, hostPoint, x, y, level);
        }

        public void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, Outline spaceOutline)
        {
            AddOnCategory(doc, fs, inserted, hostDocument, BuiltInCategory.OST_Roofs, point, hostPoint, x, y, level);
        }

        public void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, FilteredElementCollector hostCollector)
        {
            // The temporary floor takes precedence; the collector is searched only where none was
            // set.
            Element host = TmpFloor;
            if (host == null && hostCollector != null)
                host = FindHost(hostCollector.ToElements(), hostPoint);
            if (host == null)
                return;
            FamilyInstance fi = AddHosted(doc, fs, host, point, level);
            if (fi != null)
                inserted.Add(new InsertedElement(fi, point, x, y));
        }

        private void AddOnCategory(Document doc, FamilySymbol fs, List<InsertedElement> inserted, Document hostDocument,
            BuiltInCategory category, XYZ point, XYZ hostPoint, int x, int y, Level level)
        {
            // Without a host document, the search runs in the document being placed into.
            Document searchIn = hostDocument ?? doc;
            IList<Element> candidates = new FilteredElementCollector(searchIn).OfCategory(category).WhereElementIsNotElementType().ToElements();
            // SpecialGrid passes a host point one unit below the grid point, so the search height
            // sits just under it.
            Element host = FindHost(candidates, hostPoint ?? point);
            if (host == null)
                return;
            FamilyInstance fi = AddHosted(doc, fs, host, point, level);
            if (fi != null)
                inserted.Add(new InsertedElement(fi, point, x, y));
        }

        /// <summary>
        /// The element whose box holds the point in plan and whose top is nearest to the point's
        /// height; null where none holds it.
        /// </summary>
        private static Element FindHost(IEnumerable<Element> candidates, XYZ point)
        {
            // Plan containment includes the box edges, and among the boxes that hold the point,
            // the top nearest the point's height wins. Example: point Z 3 with tops at 0 and 3.2
            // gives differences of 3 and 0.2, so the 3.2 element is chosen. Ties keep the
            // candidates' order.
            return candidates
                .Select(e => new { e, bb = e.get_BoundingBox(null) })
                .Where(a => a.bb != null && a.bb.Min.X <= point.X && point.X <= a.bb.Max.X && a.bb.Min.Y <= point.Y && point.Y <= a.bb.Max.Y)
                .OrderBy(a => Math.Abs(a.bb.Max.Z - point.Z))
                .Select(a => a.e)
                .FirstOrDefault();
        }

        private static FamilyInstance AddHosted(Document doc, FamilySymbol fs, Element host, XYZ point, Level level)
        {
            try
            {
                // Unlike AddNoneSingle, a hosted instance is not placed when no level can be
                // found.
                if (level == null)
                    level = LevelUtils.GetLevelByElevation(point.Z, true, doc);
                if (level == null)
                    return null;
                return doc.Create.NewFamilyInstance(point, fs, host, level, StructuralType.NonStructural);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" AddHosted()  ", ex);
            }
            return null;
        }
    }
}
