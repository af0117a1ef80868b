/*
 * Part of RoomWalls that defines the DataTables of the room-wall calculation and the steps that
 * fill and compute them. The table builders fix the column sets. The collectors add family
 * instances with insertion points, ceiling–room pairs, the rooms beside unhosted openings, and
 * floor and ceiling rows for each room. CalculateArea finds the Walls, HostedObjects and Ceilings
 * tables in one DataSet by name, so those table names must match. CalculateHeigth and
 * ConsolidateWallLengthsByVector then post-process the results. Raw values stay in Revit internal
 * units, and the Display columns are rounded to three decimals in the given display unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using FenveRex.UnitUtilities;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public partial class RoomWalls
    {
        /// <summary>
        /// How far (feet) the probes beside an unhosted opening stand off its box, and their spacing.
        /// </summary>
        private const double NOT_HOSTED_HOLES_CALCULATION_STEP = 0.5;

        #region Table structures
        /// <summary>
        /// One row per room boundary segment, in internal units, with the wall, its finish and the
        /// calculated height and areas (raw and in display units).
        /// </summary>
        private static DataTable GetWallsDTStructure()
        {
            // CalculateArea looks this table up in the DataSet by the name "Walls".
            DataTable table = new DataTable("Walls");
            AddColumns(table, typeof(int), "zaltezaId", "RoomId", "WallId", "WallTypeId", "MaterialId");
            // The Element columns hold the API objects themselves, so later steps use them without
            // fetching them again by id.
            AddColumns(table, typeof(Element), "RoomElement", "WallElement", "WallTypeElement");
            AddColumns(table, typeof(string), "WallTypeName", "CurveType", "Material");
            AddColumns(table, typeof(double), "WallHeight", "Length", "RoomUnboundedHeight", "LineStartX", "LineStartY", "LineStartZ",
                "LineEndX", "LineEndY", "LineEndZ", "CalculatingHeigth", "AreaBrutto", "AreaNetto",
                "CalculatingHeigthDisplay", "AreaBruttoDisplay", "AreaNettoDisplay");
            table.Columns.Add("BoundaryCurve", typeof(Curve));
            return table;
        }

        /// <summary>
        /// The doors (and, cloned, windows and generic models) with their host and insertion point.
        /// </summary>
        private static DataTable GetDoorsDTStructure()
        {
            DataTable table = new DataTable("Doors");
            AddColumns(table, typeof(int), "Id", "HostId");
            table.Columns.Add("ElementObject", typeof(Element));
            AddColumns(table, typeof(double), "LocationPointX", "LocationPointY", "LocationPointZ");
            return table;
        }

        /// <summary>
        /// The openings found at each boundary segment (zaltezaId); Qualified: the opening lies in the
        /// segment's wall face.
        /// </summary>
        private static DataTable GetHostedObjectsDTStructure()
        {
            // CalculateArea looks this table up by the name "HostedObjects" and counts only its
            // rows with Qualified true; a DBNull Qualified never matches.
            DataTable table = new DataTable("HostedObjects");
            table.Columns.Add("Type", typeof(string));
            AddColumns(table, typeof(int), "zaltezaId", "HostId", "HostedId");
            AddColumns(table, typeof(Element), "HostElement", "HostedElement");
            table.Columns.Add("Qualified", typeof(bool));
            AddColumns(table, typeof(double), "QualifiedX", "QualifiedY", "QualifiedZ", "Distance2Host");
            return table;
        }

        /// <summary>
        /// The ceilings of each room with the elevation of their underside.
        /// </summary>
        private static DataTable GetRoomCeilingsDTStructure()
        {
            // CalculateArea looks this table up by the name "Ceilings" and takes the lowest
            // CeilingHeight per room.
            DataTable table = new DataTable("Ceilings");
            AddColumns(table, typeof(int), "RoomId", "CeilingId");
            AddColumns(table, typeof(Element), "RoomElement", "CeilingElement");
            table.Columns.Add("CeilingHeight", typeof(double));
            return table;
        }

        /// <summary>
        /// One call adds several columns of the same type. Adding a name the table already has
        /// throws DuplicateNameException.
        /// </summary>
        private static void AddColumns(DataTable table, Type type, params string[] names)
        {
            foreach (string name in names)
            {
                table.Columns.Add(name, type);
            }
        }
        #endregion

        #region Collecting
        /// <summary>
        /// Adds the placed family instances of the category that have an insertion point.
        /// </summary>
        private static void GetFamilyInstances(UIApplication uiApp, BuiltInCategory category, DataTable table)
        {
            // Only family instances of the category are collected, and each one is cast to
            // FamilyInstance in the loop.
            foreach (FamilyInstance instance in new FilteredElementCollector(uiApp.ActiveUIDocument.Document).OfCategory(category).OfClass(typeof(FamilyInstance)))
            {
                LocationPoint location = instance.Location as LocationPoint;
                if (location == null)
                {
                    // Instances without a point location, such as those placed along a curve, are
                    // skipped.
                    continue;
                }
                DataRow row = table.NewRow();
                row["Id"] = instance.Id.IntegerValue;
                row["ElementObject"] = instance;
                // For an instance without a host, HostId stays DBNull; CalculateNotHostedHolesData
                // picks exactly those instances.
                if (instance.Host != null)
                {
                    row["HostId"] = instance.Host.Id.IntegerValue;
                }
                row["LocationPointX"] = location.Point.X;
                row["LocationPointY"] = location.Point.Y;
                row["LocationPointZ"] = location.Point.Z;
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Pairs each ceiling with the room below its centre whose height range holds its underside.
        /// </summary>
        private static void GetRoomCeilings(UIApplication uiApp, ref DataTable dtCeilings)
        {
            Document document = uiApp.ActiveUIDocument.Document;
            // Collecting by SpatialElement and then filtering with OfType<Room> keeps rooms only
            // and drops other spatial elements.
            List<Room> rooms = new FilteredElementCollector(document).OfClass(typeof(SpatialElement)).OfType<Room>().ToList();
            // Ceiling types are excluded, so only placed ceilings are tested.
            foreach (Element ceiling in new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType())
            {
                BoundingBoxXYZ box = ceiling.get_BoundingBox(null);
                if (box == null)
                {
                    // A ceiling without a bounding box has no geometry to test and gets no row.
                    continue;
                }
                // The test point is the plan centre of the box, 0.001 ft below its underside, so
                // it falls in the space below the ceiling. For example, Min.Z 9.0 tests at 8.999.
                XYZ centre = new XYZ((box.Min.X + box.Max.X) / 2, (box.Min.Y + box.Max.Y) / 2, box.Min.Z - 0.001);
                // Every room holding the point gets its own row; a ceiling above no room gets
                // none.
                foreach (Room room in rooms.Where(r => r.IsPointInRoom(centre)))
                {
                    DataRow row = dtCeilings.NewRow();
                    row["RoomId"] = room.Id.IntegerValue;
                    row["RoomElement"] = room;
                    row["CeilingId"] = ceiling.Id.IntegerValue;
                    row["CeilingElement"] = ceiling;
                    // The stored height is the underside's absolute model elevation, not a height
                    // relative to the room's level.
                    row["CeilingHeight"] = box.Min.Z;
                    dtCeilings.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// For each opening without a host, the rooms on its facing side and on the other side, found
        /// by probing beside its box (FaceOriented: on the facing side).
        /// </summary>
        private static void CalculateNotHostedHolesData(UIApplication uiApp, ref DataTable dtFamilyInstances, ref DataTable dtNotHosted)
        {
            foreach (DataRow row in dtFamilyInstances.Rows)
            {
                FamilyInstance instance = row["ElementObject"] as FamilyInstance;
                // Hosted instances and rows without an instance are skipped, so only unhosted
                // openings are probed.
                if (!(row["HostId"] is DBNull) || instance == null)
                {
                    continue;
                }
                BoundingBoxXYZ box = instance.get_BoundingBox(null);
                if (box == null)
                {
                    continue;
                }
                // Both sides are probed: along the facing orientation and along its reverse.
                foreach (XYZ orient in new[] { instance.FacingOrientation, instance.FacingOrientation.Negate() })
                {
                    // Only check points that found a room produce rows.
                    foreach (ZaltezaCheckPointRoom found in CalculateNotHosted(uiApp, instance, box, orient).Values.Where(z => z.Room != null))
                    {
                        // dtNotHosted must already have the columns set below.
                        DataRow notHosted = dtNotHosted.NewRow();
                        notHosted["RoomId"] = found.Room.Id.IntegerValue;
                        notHosted["RoomElement"] = found.Room;
                        notHosted["FamilyInstanceId"] = instance.Id.IntegerValue;
                        notHosted["FamilyInstanceElement"] = instance;
                        // FaceOriented is true on the pass along the facing orientation;
                        // IsAlmostEqualTo compares within a tolerance.
                        notHosted["FaceOriented"] = orient.IsAlmostEqualTo(instance.FacingOrientation);
                        notHosted["X"] = found.CheckPoint.X;
                        notHosted["Y"] = found.CheckPoint.Y;
                        notHosted["Z"] = found.CheckPoint.Z;
                        dtNotHosted.Rows.Add(notHosted);
                    }
                }
            }
        }

        /// <summary>
        /// The room's floor and ceiling as two rows of the room's area (the room stands for their
        /// element, so that SetWallData keeps them).
        /// </summary>
        private static void AddCeilingsAndFloors(UIApplication uiApp, Room oRoom, ref DataTable dtDisplay, ref DataTable dtWalls, ref int zaltezaId, DisplayUnitType dut, DisplayUnitType dutWall)
        {
            // Each room gets two rows, and each row takes the next zaltezaId. Through the ref
            // parameter the caller's counter ends two higher, which keeps ids unique across the
            // tables.
            foreach (string elementType in new[] { "Floor", "Ceiling" })
            {
                DataRow display = dtDisplay.NewRow();
                DataRow wall = dtWalls.NewRow();
                // The shared zaltezaId links the display row to its calculation row.
                display["zaltezaId"] = wall["zaltezaId"] = zaltezaId;
                display["RoomId"] = wall["RoomId"] = oRoom.Id.IntegerValue;
                display["RoomElement"] = wall["RoomElement"] = oRoom;
                display["WallId"] = wall["WallId"] = oRoom.Id.IntegerValue;
                // Because the wall element is the room, CalculateArea's 'as Wall' yields null and
                // skips these rows, so their areas stay as set here.
                display["WallElement"] = wall["WallElement"] = oRoom;
                display["RoomNumber"] = oRoom.Number;
                display["ElementType"] = wall["CurveType"] = elementType;
                // The display table gets the height rounded in dut, while the calculation table
                // keeps the raw internal value.
                display["RoomUnboundedHeight"] = Math.Round(dut.CovertFromAPI(oRoom.UnboundedHeight), 3);
                wall["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                // Floor and ceiling both take the room's area as gross and net, with nothing
                // deducted.
                wall["AreaBrutto"] = wall["AreaNetto"] = oRoom.Area;
                wall["AreaBruttoDisplay"] = wall["AreaNettoDisplay"] = Math.Round(dutWall.CovertFromAPI(oRoom.Area), 3);
                dtDisplay.Rows.Add(display);
                dtWalls.Rows.Add(wall);
                zaltezaId++;
            }
        }
        #endregion

        #region Calculation
        /// <summary>
        /// The calculating height and the gross and net (less the openings found in it) area of each
        /// wall segment. The height: the room's (Room), the wall's within the room (LessWall), or the
        /// wall's within the room up to the room's ceiling (CeilingHeight).
        /// </summary>
        private static void CalculateArea(List<Document> documents, DisplayUnitType dutWall, ref DataSet dsCalculation, WallCalculationMetod method)
        {
            DataTable walls = dsCalculation.Tables["Walls"];
            DataTable hosted = dsCalculation.Tables["HostedObjects"];
            DataTable ceilings = dsCalculation.Tables["Ceilings"];
            foreach (DataRow row in walls.Rows)
            {
                Wall wall = row["WallElement"] as Wall;
                Room room = row["RoomElement"] as Room;
                // Rows are skipped when they have no Wall (such as floor and ceiling rows), no
                // length or line, or a room not located by a point.
                if (wall == null || room == null || row["Length"] is DBNull || row["LineStartX"] is DBNull || !(room.Location is LocationPoint))
                {
                    continue;
                }
                double roomBase = ((LocationPoint)room.Location).Point.Z;
                double? heightMax = null;
                if (method == WallCalculationMetod.CeilingHeight)
                {
                    // Because Min over nullable values returns null for an empty set, heightMax
                    // stays null when the room has no ceiling row.
                    heightMax = ceilings.Select("RoomId=" + room.Id.IntegerValue).Select(c => (double?)(double)c["CeilingHeight"]).Min();
                }
                double width = 0;
                // The Room method keeps the room's unbounded height.
                double height = room.UnboundedHeight;
                if (method != WallCalculationMetod.Room)
                {
                    // LessWall and CeilingHeight take their height from GetWidthAndHeightInWall,
                    // passing heightMax, which is null unless the method is CeilingHeight.
                    GetWidthAndHeightInWall(wall, null, room, ref width, ref height, row, ref heightMax);
                }
                double top = roomBase + height;
                // openingTop starts at the segment's top and is passed by ref to every opening's
                // call, so a value one call sets carries into the next.
                double? openingTop = top;
                double openings = 0;
                // The filter reads, for example, "zaltezaId=7 AND Qualified=true": only the
                // openings qualified in this segment.
                foreach (DataRow opening in hosted.Select("zaltezaId=" + row["zaltezaId"] + " AND Qualified=true"))
                {
                    FamilyInstance instance = opening["HostedElement"] as FamilyInstance;
                    if (instance == null)
                    {
                        continue;
                    }
                    double openingWidth = 0;
                    double openingHeight = 0;
                    GetWidthAndHeightInWall(wall, instance, room, ref openingWidth, ref openingHeight, row, ref openingTop);
                    openings += openingWidth * openingHeight;
                }
                // For example, a length of 12 ft and a height of 9 ft give 108 sq ft gross; 21 sq
                // ft of openings leave 87 sq ft net.
                double brutto = (double)row["Length"] * height;
                // When the openings add up to more than the gross area, the net area is held at 0.
                double netto = Math.Max(0, brutto - openings);
                row["CalculatingHeigth"] = height;
                row["AreaBrutto"] = brutto;
                row["AreaNetto"] = netto;
                row["AreaBruttoDisplay"] = Math.Round(dutWall.CovertFromAPI(brutto), 3);
                row["AreaNettoDisplay"] = Math.Round(dutWall.CovertFromAPI(netto), 3);
            }
        }

        /// <summary>
        /// The calculating heights in the display unit.
        /// </summary>
        private static void CalculateHeigth(DisplayUnitType dut, ref DataTable dtWalls)
        {
            foreach (DataRow row in dtWalls.Rows)
            {
                // Rows that CalculateArea skipped, such as floors and ceilings, keep a DBNull
                // display height.
                if (!(row["CalculatingHeigth"] is DBNull))
                {
                    row["CalculatingHeigthDisplay"] = Math.Round(dut.CovertFromAPI((double)row["CalculatingHeigth"]), 3);
                }
            }
        }

        /// <summary>
        /// Joins a room's consecutive segments of one wall that run on in the same direction into
        /// one display row (lengths and areas added up).
        /// </summary>
        private static void ConsolidateWallLengthsByVector(ref DataTable dtWalls, ref DataTable dtDisplay)
        {
            DataRow previous = null;
            XYZ previousDirection = null;
            // Select returns all rows sorted by zaltezaId as a separate array, so rows can be
            // deleted during the loop without changing what it walks.
            foreach (DataRow row in dtDisplay.Select("", "zaltezaId"))
            {
                DataRow wallRow = dtWalls.Select("zaltezaId=" + row["zaltezaId"]).FirstOrDefault();
                // The direction is the normalized vector from line start to line end. It is null
                // for rows without a calculation row or without a line, such as floors and
                // ceilings.
                XYZ direction = wallRow == null || wallRow["LineStartX"] is DBNull ? null
                    : (new XYZ((double)wallRow["LineEndX"], (double)wallRow["LineEndY"], (double)wallRow["LineEndZ"])
                       - new XYZ((double)wallRow["LineStartX"], (double)wallRow["LineStartY"], (double)wallRow["LineStartZ"])).Normalize();
                // Rows merge only when they are consecutive, run in the same direction, and share
                // both room and wall. For example, two rows of one wall pointing +X with lengths 4
                // and 6 become one row of length 10.
                if (previous != null && direction != null && previousDirection != null && direction.IsAlmostEqualTo(previousDirection)
                    && previous["RoomId"].Equals(row["RoomId"]) && previous["WallId"].Equals(row["WallId"]))
                {
                    foreach (string column in new[] { "ApproximateLength", "Length", "AreaBrutto", "AreaNetto" })
                    {
                        if (!(row[column] is DBNull))
                        {
                            // A DBNull on the kept row counts as 0, and a DBNull on the merged row
                            // adds nothing; dtDisplay must have all four columns.
                            previous[column] = (previous[column] is DBNull ? 0 : (double)previous[column]) + (double)row[column];
                        }
                    }
                    row.Delete();
                    // previous stays unchanged, so a run of three or more rows all merges into its
                    // first row.
                    continue;
                }
                // A row that doesn't merge becomes the new anchor; when its direction is null, the
                // next row cannot merge into it.
                previous = row;
                previousDirection = direction;
            }
            // AcceptChanges removes the rows marked deleted for good.
            dtDisplay.AcceptChanges();
        }
        #endregion

        #region Forms without the display table
        /// <summary>
        /// SetWallData for the calculation table alone.
        /// </summary>
        public static void SetWallData(UIApplication app, DataTable dtRoomsWalls)
        {
            // The display table has only the zaltezaId and WallId columns and is discarded
            // afterwards, so only dtRoomsWalls keeps the results.
            DataTable display = new DataTable("RoomCurves");
            AddColumns(display, typeof(int), "zaltezaId", "WallId");
            SetWallData(app, dtRoomsWalls, display);
        }

        /// <summary>
        /// AddRoomsWallsRowEmptyElement for the calculation table alone.
        /// </summary>
        private static void AddRoomsWallsRowEmptyElement(UIApplication uiApp, ref DataTable dtRoomsWalls, ref DataTable dtHostedObjects, ref DataTable dtDoors, ref DataTable dtWindows, ref DataTable dtGenericModels, ref BoundarySegment oBoundarySegment, ref int zaltezaId, ref System.Collections.IEnumerator segmentEnumerator, ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {
            // This display table has only the columns built here and is discarded afterwards.
            DataTable display = new DataTable("RoomCurves");
            AddColumns(display, typeof(int), "zaltezaId", "RoomId");
            AddColumns(display, typeof(Element), "RoomElement");
            AddColumns(display, typeof(string), "RoomNumber", "CurveType");
            AddColumns(display, typeof(double), "ApproximateLength", "Length", "RoomUnboundedHeight");
            // In the full overload the display table comes first and the calculation table second.
            AddRoomsWallsRowEmptyElement(uiApp, ref display, ref dtRoomsWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels, ref oBoundarySegment, ref zaltezaId, ref segmentEnumerator, ref oRoom, oDisplayUnitType);
        }
        #endregion
    }
}
