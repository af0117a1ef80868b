using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.InsertElements.VirtualGrid.Elements;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places a family type on the points of a virtual grid, and the temporary floor that face-based
    /// types are hosted on.
    /// </summary>
    public static class SpecialGrid
    {
        /// <summary>
        /// One instance per point that is not null, by the type's hosting (as RvtGroup adds to a
        /// group): hosted types search their host from a point one unit below the grid point. Gives
        /// the instances placed with their 1-based grid indexes; the level is the room's where none
        /// is given.
        /// </summary>
        public static List<InsertedElement> PlaceOnCoords(IElementInsertion insertManager, Document doc, XYZ[,] coords, FamilySymbol fs,
            SpatialElement spatialElement, Level level)
        {
            List<InsertedElement> result = new List<InsertedElement>();
            if (insertManager == null || doc == null || coords == null || fs == null)
                return result;

            FamilyHostingBehavior hostingBehavior = HostUtils.GetFamilyHostingBehavior(fs);
            Level spaceLevel = spatialElement == null ? null : LevelUtils.GetLevel(spatialElement);
            Outline bbSpace = null;
            XYZ spaceMidPoint = null;
            if (spatialElement != null)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (bb != null)
                {
                    bbSpace = new Outline(bb.Min, bb.Max);
                    spaceMidPoint = (bb.Min + bb.Max) / 2;
                }
            }

            GlobalTransaction.StartTransaction();
            try
            {
                for (int i = 0; i < coords.GetLength(0); i++)
                {
                    for (int j = 0; j < coords.GetLength(1); j++)
                    {
                        XYZ point = coords[i, j];
                        if (point == null)
                            continue;
                        XYZ hostPoint = new XYZ(point.X, point.Y, point.Z - 1);
                        List<InsertedElement> inserted = new List<InsertedElement>();
                        switch (hostingBehavior)
                        {
                            case FamilyHostingBehavior.Wall:
                                if (insertManager.WallBased)
                                    insertManager.AddWallSingle(doc, fs, inserted, true, doc, point, hostPoint, i + 1, j + 1, insertManager.Host as Wall, spaceMidPoint, level ?? spaceLevel);
                                break;
                            case FamilyHostingBehavior.Floor:
                                insertManager.AddFloorSingle(doc, fs, inserted, true, doc, point, hostPoint, i + 1, j + 1, level ?? spaceLevel, bbSpace);
                                break;
                            case FamilyHostingBehavior.Ceiling:
                                insertManager.AddCeilingSingle(doc, fs, inserted, true, doc, point, hostPoint, i + 1, j + 1, level ?? spaceLevel, bbSpace);
                                break;
                            case FamilyHostingBehavior.Roof:
                                insertManager.AddRoofSingle(doc, fs, inserted, true, doc, point, hostPoint, i + 1, j + 1, level ?? spaceLevel, bbSpace);
                                break;
                            case FamilyHostingBehavior.Face:
                                if (insertManager.WallBased)
                                {
                                    insertManager.AddWallSingle(doc, fs, inserted, true, doc, point, hostPoint, i + 1, j + 1, insertManager.Host as Wall, spaceMidPoint, level ?? spaceLevel);
                                }
                                else
                                {
                                    FilteredElementCollector ceilings = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                                    insertManager.AddFaceSingle(doc, fs, inserted, true, doc, point, hostPoint, i + 1, j + 1, level ?? spaceLevel, ceilings);
                                }
                                break;
                            default:
                                InsertedElement ie = insertManager.AddNoneSingle(doc, point, fs, i + 1, j + 1, level ?? spaceLevel);
                                if (ie != null)
                                    inserted.Add(ie);
                                break;
                        }
                        result.AddRange(inserted);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" PlaceOnCoords()  ", ex);
            }
            GlobalTransaction.CommitTransaction();
            return result;
        }

        /// <summary>
        /// A floor over the outer boundary of the room or space, its top at elevation above the
        /// room's level, of the document's first floor type; null where it can't be made. Must run
        /// inside an open transaction.
        /// </summary>
        public static Floor CreateFloors(SpatialElement spatialElement, double elevation)
        {
            try
            {
                Document doc = spatialElement.Document;
                Level level = LevelUtils.GetLevel(spatialElement);
                FloorType floorType = new FilteredElementCollector(doc).OfClass(typeof(FloorType)).FirstElement() as FloorType;
                IList<IList<BoundarySegment>> loops = spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions());
                if (level == null || loops == null || loops.Count == 0)
                    return null;
                Transform up = Transform.CreateTranslation(new XYZ(0, 0, level.Elevation + elevation));
                CurveArray profile = new CurveArray();
                foreach (BoundarySegment segment in loops[0])
                {
                    Curve c = segment.Curve;
                    Curve flat = Line.CreateBound(new XYZ(c.GetEndPoint(0).X, c.GetEndPoint(0).Y, 0), new XYZ(c.GetEndPoint(1).X, c.GetEndPoint(1).Y, 0));
                    profile.Append(flat.CreateTransformed(up));
                }
                return doc.Create.NewFloor(profile, floorType, level, false);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CreateFloors()  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The first family type of the document whose family bears one of the names, in the
        /// names' order; null where there is none.
        /// </summary>
        public static Element GetSpecialGridFamilySymbol(Document doc, List<string> familyNames)
        {
            List<FamilySymbol> symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            foreach (string name in familyNames)
            {
                FamilySymbol fs = symbols.FirstOrDefault(x => x.Family != null && x.Family.Name == name);
                if (fs != null)
                    return fs;
            }
            return null;
        }
    }
}
