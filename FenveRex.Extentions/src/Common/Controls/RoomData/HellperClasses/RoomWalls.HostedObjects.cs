/*
 * Builds DataTable rows that describe a room's wall boundaries and the doors, windows and generic
 * models found on those walls or on walls joined to them. It also measures the part of an opening
 * that lies inside a wall and room, and collects curtain walls. AddRoomsWallsRow writes one
 * display row and one raw-value row per wall boundary segment. It passes the Doors, Windows and
 * GenericModels tables to SetDistance2HostedObject, first for the boundary wall and then, through
 * CheckForJoinedGeometryWalls, for each joined wall; every hosted-object row it adds carries the
 * same zaltezaId. GetHostedObjectLine and GetWidthAndHeightInWall later rebuild the segment from
 * the LineStart/LineEnd columns written by AddRoomsWallsRow. SetNotHostedHolesData clears view
 * filters on the three instance tables before CalculateNotHostedHolesData fills a new NotHosted
 * table.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using FenveRex.Extentions;
using NordeMex.GlobalConstants;
using FenveRex.UnitUtilities;
namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public partial class RoomWalls
    {

        #region Room Boundaries - Walls
        /// <summary>
        /// Writes one row into dtDisplyData, with values converted to display units and rounded to
        /// three decimals, and one into dtRoomsWalls, with raw internal values, element references
        /// and segment end points. It also adds hosted-object rows for the wall and its joined
        /// walls. The segment's element is cast to Wall and used without a null check, so callers
        /// must pass only wall segments. Of the ref parameters, only zaltezaId is changed: it goes
        /// up by one per call.
        /// </summary>
        static void AddRoomsWallsRow(UIApplication uiApp, ref DataTable dtDisplyData,
            ref DataTable dtRoomsWalls, ref DataTable dtHostedObjects, ref DataTable dtDoors,
            ref DataTable dtWindows, ref DataTable dtGenericModels, ref BoundarySegment oBoundarySegment,
            ref int zaltezaId, ref IEnumerator segmentEnumerator, ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {
            // drW feeds the display table and drR the calculation table; both get the same WallId
            // and zaltezaId so they can be matched later.
            DataRow drW = dtDisplyData.NewRow();
            DataRow drR = dtRoomsWalls.NewRow();

            var host = (oBoundarySegment.Element) as Wall;
            drW["ElementType"] = oBoundarySegment.Element.ToString();
            drW["WallId"] = host.Id.IntegerValue;
            drW["WallElement"] = host;
            drR["WallId"] = host.Id.IntegerValue;
            drR["WallElement"] = host;
            // WallHeight is written only when the unconnected-height parameter exists and stores a
            // double; otherwise the column keeps its default, which is DBNull unless the table
            // defines one.
            var wallParameter = ParameterUtils.GetParameter(host, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            if (wallParameter != null && wallParameter.StorageType == StorageType.Double)
            {
                drR["WallHeight"] = wallParameter.AsDouble();
            }

            // zaltezaId is the shared key linking this wall row, its room row and every hosted-object
            // row made during this call. It goes up by one only after both rows have been added.
            drW["zaltezaId"] = zaltezaId;
            drR["zaltezaId"] = zaltezaId;
            // Without a wall type, all type columns in both rows stay empty.
            if (host.WallType != null)
            {
                drR["WallTypeId"] = host.WallType.Id.IntegerValue;
                drR["WallTypeElement"] = host.WallType;
                drW["WallTypeName"] = host.WallType.Name;
                drW["WallTypeElement"] = host.WallType;
                drR["WallTypeName"] = host.WallType.Name;
            }

            // segmentEnumerator is only inspected, never advanced. If its current item is not a
            // BoundarySegment, no room, curve or length data is written, but both rows are still
            // added and zaltezaId still goes up.
            if (segmentEnumerator.Current is BoundarySegment)
            {
                drW["RoomId"] = oRoom.Id.IntegerValue;
                drW["RoomElement"] = oRoom;
                drR["RoomId"] = oRoom.Id.IntegerValue;
                drR["RoomElement"] = oRoom;
                drW["RoomNumber"] = oRoom.Number;

                // A null curve leaves every curve column empty. A curve that is neither Line nor
                // Arc gets CurveType and BoundaryCurve, but no lengths, end points or
                // hosted-object rows.
                if (oBoundarySegment.Curve != null)
                {
                    drW["CurveType"] = (oBoundarySegment.Curve).ToString();

                    if (oBoundarySegment.Curve is Line)
                    {
                        var line = oBoundarySegment.Curve as Line;
                        // CovertFromAPI converts to oDisplayUnitType before rounding; a converted
                        // value of 1234.56789 is stored as 1234.568. drR keeps the unconverted
                        // internal value for later geometry.
                        drW["ApproximateLength"] = Math.Round(oDisplayUnitType.CovertFromAPI(line.ApproximateLength), 3);
                        drW["Length"] = Math.Round(oDisplayUnitType.CovertFromAPI(line.Length), 3);
                        drW["RoomUnboundedHeight"] = Math.Round(oDisplayUnitType.CovertFromAPI(oRoom.UnboundedHeight), 3);
                        drR["Length"] = line.Length;
                        drR["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                        // for hosted objects + joint
                        SetDistance2HostedObject(uiApp, dtHostedObjects, dtDoors, line, host, oRoom, zaltezaId);
                        SetDistance2HostedObject(uiApp, dtHostedObjects, dtWindows, line, host, oRoom, zaltezaId);
                        SetDistance2HostedObject(uiApp, dtHostedObjects, dtGenericModels, line, host, oRoom, zaltezaId);
                        // checkedIds starts with the boundary wall's own id so the joined-wall
                        // walk never comes back to it.
                        var checkedIds = new List<int>() { host.Id.IntegerValue };
                        // Openings on joined walls are recorded under this same zaltezaId, with
                        // the boundary wall passed on as the wall they are reported against.
                        CheckForJoinedGeometryWalls(uiApp, dtHostedObjects, dtDoors, dtWindows, dtGenericModels, zaltezaId, oRoom, host, line, host, ref checkedIds);
                        // End points are kept in internal units so GetHostedObjectLine and
                        // GetWidthAndHeightInWall can rebuild the segment from this row.
                        drR["LineStartX"] = CurveUtils.GetEndPoint(line, 0).X;
                        drR["LineStartY"] = CurveUtils.GetEndPoint(line, 0).Y;
                        drR["LineStartZ"] = CurveUtils.GetEndPoint(line, 0).Z;
                        drR["LineEndX"] = CurveUtils.GetEndPoint(line, 1).X;
                        drR["LineEndY"] = CurveUtils.GetEndPoint(line, 1).Y;
                        drR["LineEndZ"] = CurveUtils.GetEndPoint(line, 1).Z;
                    }
                    else if (oBoundarySegment.Curve is Arc)
                    {
                        // This branch mirrors the Line branch. The variable named line holds an
                        // Arc here, so the Arc overloads of SetDistance2HostedObject and
                        // CheckForJoinedGeometryWalls are the ones bound.
                        var line = oBoundarySegment.Curve as Arc;
                        drW["ApproximateLength"] = Math.Round(oDisplayUnitType.CovertFromAPI(line.ApproximateLength), 3);
                        drW["Length"] = Math.Round(oDisplayUnitType.CovertFromAPI(line.Length), 3);
                        drW["RoomUnboundedHeight"] = Math.Round(oDisplayUnitType.CovertFromAPI(oRoom.UnboundedHeight), 3);
                        drR["Length"] = line.Length;
                        drR["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                        // for hosted objects + joint
                        SetDistance2HostedObject(uiApp, dtHostedObjects, dtDoors, line, host, oRoom, zaltezaId);
                        SetDistance2HostedObject(uiApp, dtHostedObjects, dtWindows, line, host, oRoom, zaltezaId);
                        SetDistance2HostedObject(uiApp, dtHostedObjects, dtGenericModels, line, host, oRoom, zaltezaId);
                        var checkedIds = new List<int>() { host.Id.IntegerValue };
                        CheckForJoinedGeometryWalls(uiApp, dtHostedObjects, dtDoors, dtWindows, dtGenericModels, zaltezaId, oRoom, host, line, host, ref checkedIds);
                        drR["LineStartX"] = CurveUtils.GetEndPoint(line, 0).X;
                        drR["LineStartY"] = CurveUtils.GetEndPoint(line, 0).Y;
                        drR["LineStartZ"] = CurveUtils.GetEndPoint(line, 0).Z;
                        drR["LineEndX"] = CurveUtils.GetEndPoint(line, 1).X;
                        drR["LineEndY"] = CurveUtils.GetEndPoint(line, 1).Y;
                        drR["LineEndZ"] = CurveUtils.GetEndPoint(line, 1).Z;
                    }
                    // BoundaryCurve is stored for any non-null curve, whatever its type.
                    drR["BoundaryCurve"] = oBoundarySegment.Curve;
                }
            }
            // Both rows are added only after all hosted-object rows for this zaltezaId exist. Then
            // zaltezaId goes up: a call entered with 0 writes 0 everywhere and leaves 1 for the
            // next segment.
            dtDisplyData.Rows.Add(drW);
            dtRoomsWalls.Rows.Add(drR);
            zaltezaId++;
        }


        /// <summary>
        /// Depth-first walk over the walls joined in geometry to oWall. Each newly found wall has
        /// its doors, windows and generic models measured against the boundary line oLine, and then
        /// its own joined walls are visited. checkedIds is shared by the whole recursion and marks
        /// visited walls, which stops cycles such as wall A joined to B joined to A. The inner
        /// catch swallows a failure for one joined id and the walk moves on to the next id; the
        /// outer catch swallows a failure of the whole call.
        /// </summary>
        static void CheckForJoinedGeometryWalls(UIApplication uiApp, DataTable dtHostedObjects,
            DataTable dtDoors, DataTable dtWindows, DataTable dtGenericModels, int zaltezaId,
             Room oRoom, Wall oWall, Line oLine, Wall originalWall, ref List<int> checkedIds)
        {
            try
            {
                var joinedElementIds = JoinGeometryUtils.GetJoinedElements(uiApp.ActiveUIDocument.Document, oWall).ToList();
                if (joinedElementIds != null && joinedElementIds.Count > 0)
                {
                    foreach (ElementId id in joinedElementIds)
                    {
                        try
                        {
                            // checkedIds holds integer ids, so the visited test compares
                            // IntegerValue. An id already in the list is neither measured again
                            // nor recursed into.
                            if (id != ElementId.InvalidElementId && id != oWall.Id && id != originalWall.Id && !checkedIds.Any(a => a == id.IntegerValue))
                            {
                                // Joined elements that are not walls give null and are skipped
                                // without being added to checkedIds.
                                var w = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, id) as Wall;
                                if (w != null)
                                {
                                    // The id is recorded before recursing so the nested call
                                    // cannot revisit this wall.
                                    checkedIds.Add(id.IntegerValue);
                                    // originalWall goes in as the final jointToWall argument,
                                    // tying the openings of the joined wall w back to the boundary
                                    // wall.
                                    SetDistance2HostedObject(uiApp, dtHostedObjects, dtDoors, oLine, w, oRoom, zaltezaId, originalWall);
                                    SetDistance2HostedObject(uiApp, dtHostedObjects, dtWindows, oLine, w, oRoom, zaltezaId, originalWall);
                                    SetDistance2HostedObject(uiApp, dtHostedObjects, dtGenericModels, oLine, w, oRoom, zaltezaId, originalWall);
                                    CheckForJoinedGeometryWalls(uiApp, dtHostedObjects, dtDoors, dtWindows, dtGenericModels, zaltezaId, oRoom, w, oLine, originalWall, ref checkedIds);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same walk as the Line overload, with the arc segment as the reference curve. The two
        /// overloads hold separate copies of identical logic, so a change to one needs the same
        /// change in the other.
        /// </summary>
        static void CheckForJoinedGeometryWalls(UIApplication uiApp, DataTable dtHostedObjects,
             DataTable dtDoors, DataTable dtWindows, DataTable dtGenericModels, int zaltezaId,
             Room oRoom, Wall oWall, Arc oArc, Wall originalWall, ref List<int> checkedIds)
        {
            try
            {
                var joinedElementIds = JoinGeometryUtils.GetJoinedElements(uiApp.ActiveUIDocument.Document, oWall).ToList();
                if (joinedElementIds != null && joinedElementIds.Count > 0)
                {
                    foreach (ElementId id in joinedElementIds)
                    {
                        try
                        {
                            if (id != ElementId.InvalidElementId && id != oWall.Id && id != originalWall.Id && !checkedIds.Any(a => a == id.IntegerValue))
                            {
                                var w = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, id) as Wall;
                                if (w != null)
                                {
                                    checkedIds.Add(id.IntegerValue);
                                    // Passing originalWall as jointToWall makes HostId in the new
                                    // rows the boundary wall's id, while HostElement stays the
                                    // joined wall w.
                                    SetDistance2HostedObject(uiApp, dtHostedObjects, dtDoors, oArc, w, oRoom, zaltezaId, originalWall);
                                    SetDistance2HostedObject(uiApp, dtHostedObjects, dtWindows, oArc, w, oRoom, zaltezaId, originalWall);
                                    SetDistance2HostedObject(uiApp, dtHostedObjects, dtGenericModels, oArc, w, oRoom, zaltezaId, originalWall);
                                    CheckForJoinedGeometryWalls(uiApp, dtHostedObjects, dtDoors, dtWindows, dtGenericModels, zaltezaId, oRoom, w, oArc, originalWall, ref checkedIds);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each row of dtFamilyInstances whose HostId equals oWall's id, adds a row to
        /// dtHostedObjects with the instance's distance from the arc and a Qualified flag. The
        /// RowFilter is set on the table's shared DefaultView and stays in place after the method
        /// returns. Location values go through ToString and double.Parse under the current culture,
        /// so a DBNull or non-numeric value throws.
        /// </summary>
        public static void SetDistance2HostedObject(UIApplication uiApp, DataTable dtHostedObjects, DataTable dtFamilyInstances,
                  Arc oArc, Wall oWall, Room oRoom, int zaltezaId, Wall jointToWall = null)
        {
            var rowView = dtFamilyInstances.DefaultView;
            rowView.RowFilter = $"HostId={oWall.Id.IntegerValue}";

            foreach (DataRowView r in rowView)
            {
                var oPoint = new XYZ(double.Parse(r.Row["LocationPointX"].ToString()),
                    double.Parse(r.Row["LocationPointY"].ToString()), double.Parse(r.Row["LocationPointZ"].ToString()));
                // testDistance starts as the full 3D distance from the instance's location point
                // to the arc.
                double testDistance = oArc.Distance(oPoint);

                DataRow dr = dtHostedObjects.NewRow();
                dr["Type"] = dtFamilyInstances.TableName;
                dr["zaltezaId"] = zaltezaId;
                // When the instance sits on a joined wall, HostId holds the boundary wall so the
                // rows group under it; HostElement always holds the wall that actually hosts the
                // instance.
                dr["HostId"] = jointToWall == null ? oWall.Id.IntegerValue : jointToWall.Id.IntegerValue;
                dr["HostElement"] = oWall;
                dr["HostedId"] = r.Row["Id"];
                dr["HostedElement"] = r.Row["ElementObject"];
                // First test: the point is within one wall width of the arc. A row that fails both
                // tests gets no value in Qualified, so it holds DBNull unless the column has a
                // default.
                if (oWall.Width > testDistance)
                {
                    dr["Qualified"] = true;
                }
                else if (oPoint.Z >= CurveUtils.GetEndPoint(oArc, 0).Z &&
                        oPoint.Z <= CurveUtils.GetEndPoint(oArc, 0).Z + oRoom.UnboundedHeight - 0.01)
                {
                    // Second test, used when the point's Z lies between the arc's start Z and 0.01
                    // below the room's top. The point is dropped to the arc's level and measured
                    // again, so a point raised above the curve can still qualify. With start Z 0
                    // and UnboundedHeight 10, a point at Z 3 is tested at Z 0, while one at Z
                    // 9.995 is out of range because the limit is 9.99.
                    var oPoint1 = new XYZ(oPoint.X, oPoint.Y, CurveUtils.GetEndPoint(oArc, 0).Z);
                    testDistance = oArc.Distance(oPoint1);
                    if (oWall.Width > testDistance)
                    {
                        dr["Qualified"] = true;
                        // QualifiedX/Y/Z are filled only when the table has all three columns, and
                        // only through this second test. Project uses the original point, not the
                        // flattened one.
                        if (dtHostedObjects.Columns.Contains("QualifiedX") && dtHostedObjects.Columns.Contains("QualifiedY") && dtHostedObjects.Columns.Contains("QualifiedZ"))
                        {
                            var project = oArc.Project(oPoint);
                            if (project != null)
                            {
                                var res = project.XYZPoint;
                                dr["QualifiedX"] = res.X;
                                dr["QualifiedY"] = res.Y;
                                dr["QualifiedZ"] = res.Z;
                            }
                        }
                    }
                }
                // Distance2Host holds the flattened distance when the second test ran, otherwise
                // the 3D distance.
                dr["Distance2Host"] = testDistance;
                dtHostedObjects.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Returns a line lying along the boundary segment stored in dr, built at height
        /// calculatingPointZ from the projections of oLine's end points, or null. Only
        /// oWallHosted's bounding box and oWallMain's width affect the result; room is not read.
        /// Both the segment and oLine are flattened to calculatingPointZ before any comparison.
        /// </summary>
        public static Line GetHostedObjectLine(ref Element oWallHosted, ref Wall oWallMain, ref Room room, Line oLine,
                    ref DataRow dr, double calculatingPointZ, double WallWidthAddition = 0)
        {
            // get_BoundingBox(null) gives the model bounding box. It must span calculatingPointZ
            // with a 0.001 tolerance on each side, otherwise the method returns null.
            var bb = oWallHosted.get_BoundingBox(null);
            if (bb != null &&
                ((bb.Min.Z - 0.001) < calculatingPointZ && (bb.Max.Z + 0.001) > calculatingPointZ))
            {
                // widthAddition is the distance limit for counting a point as near the segment:
                // the main wall's width plus the optional extra.
                double widthAddition = oWallMain.Width + WallWidthAddition;

                var oLinePoint1 = new XYZ(Convert.ToDouble(dr["LineStartX"]), Convert.ToDouble(dr["LineStartY"]), calculatingPointZ);
                var oLinePoint2 = new XYZ(Convert.ToDouble(dr["LineEndX"]), Convert.ToDouble(dr["LineEndY"]), calculatingPointZ);

                // A bounded line through the stored segment end points, used as the target of the
                // projections below.
                var dirVectorMainWall = LineUtils.NewLineBound(oLinePoint1, oLinePoint2);

                var room_IgnoredCriteria_Point1_WallMain = new XYZ(CurveUtils.GetEndPoint(oLine, 0).X, CurveUtils.GetEndPoint(oLine, 0).Y, calculatingPointZ);
                var room_IgnoredCriteria_Point2_WallMain = new XYZ(CurveUtils.GetEndPoint(oLine, 1).X, CurveUtils.GetEndPoint(oLine, 1).Y, calculatingPointZ);

                XYZ projectionRoomWallPoint1 = ProjectionUtils.GetPointProjected(dirVectorMainWall, room_IgnoredCriteria_Point1_WallMain);
                XYZ projectionRoomWallPoint2 = ProjectionUtils.GetPointProjected(dirVectorMainWall, room_IgnoredCriteria_Point2_WallMain);

                // If both oLine ends land on the same spot within 0.001, the span has no length
                // and null is returned. For a segment along X from (0,0) to (10,0), an oLine from
                // (4,1) to (4,3) projects both ends to (4,0).
                if (Math.Abs(projectionRoomWallPoint1.DistanceTo(projectionRoomWallPoint2)) < 0.001)
                {
                    return null;
                }

                XYZ projectionPointStart = null;
                XYZ projectionPointEnd = null;
                // An end counts as near when it is closer than widthAddition to its projection.
                // With a 0.5 wall width and no addition, an end 0.3 off the segment counts and one
                // 0.6 off does not.
                if (room_IgnoredCriteria_Point1_WallMain.DistanceTo(projectionRoomWallPoint1) < widthAddition)
                {
                    projectionPointStart = projectionRoomWallPoint1;
                }

                if (room_IgnoredCriteria_Point2_WallMain.DistanceTo(projectionRoomWallPoint2) < widthAddition)
                {
                    projectionPointEnd = projectionRoomWallPoint2;
                }

                // If either end is near, the whole projected span is returned, oriented to run
                // away from the segment's start point. Projections at 8 and 3 along a segment
                // starting at 0 give a line from 3 to 8.
                if (!(projectionPointStart == null && projectionPointEnd == null))
                {
                    Line characteristicPointsLine = null;
                    var characteristicPointsLineP1DistanceTo = oLinePoint1.DistanceTo(projectionRoomWallPoint1);
                    var characteristicPointsLineP2DistanceTo = oLinePoint1.DistanceTo(projectionRoomWallPoint2);
                    if (characteristicPointsLineP1DistanceTo < characteristicPointsLineP2DistanceTo)
                    {
                        characteristicPointsLine = LineUtils.NewLineBound(projectionRoomWallPoint1, projectionRoomWallPoint2);
                    }
                    else
                    {
                        characteristicPointsLine = LineUtils.NewLineBound(projectionRoomWallPoint2, projectionRoomWallPoint1);
                    }
                    return characteristicPointsLine;
                }
                // Both ends are far: the projected points are projected back onto oLine's own line
                // to test how far apart the two lines are there.
                var hostedObjectVector = LineUtils.NewLineBound(room_IgnoredCriteria_Point1_WallMain, room_IgnoredCriteria_Point2_WallMain);
                var roomProjectionPoint1 = ProjectionUtils.GetPointProjected(hostedObjectVector, projectionRoomWallPoint1);
                var roomProjectionPoint2 = ProjectionUtils.GetPointProjected(hostedObjectVector, projectionRoomWallPoint2);
                var rDistTo1 = roomProjectionPoint1.DistanceTo(projectionRoomWallPoint1);
                var rDistTo2 = roomProjectionPoint2.DistanceTo(projectionRoomWallPoint2);

                // Both back-projections must be within widthAddition of the segment for a line to
                // be returned; otherwise the method falls through to null.
                if (rDistTo1 < widthAddition && rDistTo2 < widthAddition)
                {
                    var distTo1 = oLinePoint1.DistanceTo(roomProjectionPoint1);
                    var distTo2 = oLinePoint1.DistanceTo(roomProjectionPoint1);
                    Line characteristicPointsLine = null;
                    if (Math.Abs(distTo1 - distTo2) < 0.001)
                    {
                        characteristicPointsLine = LineUtils.NewLineBound(projectionRoomWallPoint1, projectionRoomWallPoint2);
                    }
                    else
                    {
                        characteristicPointsLine = LineUtils.NewLineBound(roomProjectionPoint2, projectionRoomWallPoint1);
                    }
                    return characteristicPointsLine;
                }
            }
            // Also reached when the bounding box is missing or does not span calculatingPointZ.
            return null;
        }

        /// <summary>
        /// Computes Height as the vertical band shared by the wall, the opening (when
        /// oFamilyInstance is given) and the room. For straight walls it also computes Width as the
        /// opening's width measured along the boundary segment in dr. Height is bounded below by
        /// the wall base, the instance location Z and the room level, and above by the wall top,
        /// the instance top, the room top and HeightMax. Any exception is swallowed, leaving Width
        /// and Height as they stood at that moment, with no clamping to zero.
        /// </summary>
        public static void GetWidthAndHeightInWall(Wall oWall, FamilyInstance oFamilyInstance, Room oRoom,
                ref double Width, ref double Height, DataRow dr, ref double? HeightMax, double WallWidthAddition = 0)
        {
            try
            {
                double realHeightLowBound = 0;
                double realHeightUpperBound = 0;
                double baseOffset = Convert.ToDouble(ParameterUtils.GetParameterValue(oWall, BuiltInParameter.WALL_BASE_OFFSET));
                double wallHeight = Convert.ToDouble(ParameterUtils.GetParameterValue(oWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM));
                double wallStartLevelZ = LevelUtils.Level(oWall).Elevation + baseOffset;

                double wallEndLevelZ = wallStartLevelZ + wallHeight;

                // If the room's Location is not a LocationPoint, locatinRoom is null, the next
                // line throws and the catch ends the method with Width and Height unchanged.
                var locatinRoom = oRoom.Location as LocationPoint;

                double roomStartLevelZ = locatinRoom.Point.Z;
                double roomEndLevelZ = roomStartLevelZ + oRoom.UnboundedHeight;

                if (oFamilyInstance != null)
                {
                    // BeamUtils fills Width and Height with the instance's size; this Height then
                    // sets the instance's top.
                    BeamUtils.GetWidthAndHeight(oFamilyInstance, ref Width, ref Height);
                    var locationFamilyInstance = oFamilyInstance.Location as LocationPoint;
                    double doorStartLowerBoundZ = locationFamilyInstance.Point.Z;
                    double doorStartUpperBoundgZ = doorStartLowerBoundZ + Height;

                    // The band is the overlap of wall and instance. A wall from 0 to 10 and an
                    // instance at Z 1 with Height 7 give 1 to 8; a wall from 2 to 6 gives 2 to 6.
                    if (wallStartLevelZ >= doorStartLowerBoundZ)
                    {
                        realHeightLowBound = wallStartLevelZ;
                    }
                    else
                    {
                        realHeightLowBound = doorStartLowerBoundZ;
                    }

                    if (wallEndLevelZ >= doorStartUpperBoundgZ)
                    {
                        realHeightUpperBound = doorStartUpperBoundgZ;
                    }
                    else
                    {
                        realHeightUpperBound = wallEndLevelZ;
                    }
                }
                else
                {
                    // Without an instance the band is the whole wall height.
                    realHeightLowBound = wallStartLevelZ;
                    realHeightUpperBound = wallEndLevelZ;
                }
                // The band is then clipped to the room. With a room from 0 to 9, a band of 1 to 8
                // is unchanged; with a room from 3 to 6 it becomes 3 to 6, so Height is 3.
                if (realHeightLowBound <= roomStartLevelZ)
                {
                    realHeightLowBound = roomStartLevelZ;
                }
                if (realHeightUpperBound >= roomEndLevelZ)
                {
                    realHeightUpperBound = roomEndLevelZ;
                }

                // HeightMax, when set, caps the top of the band.
                if (HeightMax.HasValue)
                {
                    if (realHeightUpperBound >= HeightMax && HeightMax.HasValue)
                        realHeightUpperBound = HeightMax.Value;
                }

                // Height is negative when the bands do not overlap; the end of the method resets
                // it to 0.
                Height = realHeightUpperBound - realHeightLowBound;
                var locationCurve = oWall.GetLocationCurveCurve();
                // Width is recomputed only for a straight wall with an instance. Otherwise it
                // keeps the BeamUtils value, or the caller's value when there is no instance.
                if (oFamilyInstance != null && locationCurve != null && !(locationCurve is Arc))
                {
                    var pointDoor = oFamilyInstance.GetLocationPointPoint();

                    if (pointDoor != null)
                    {
                        // The instance point is dropped to the segment's start Z so the distance
                        // is measured in plan.
                        var pointd = new XYZ(pointDoor.X, pointDoor.Y, Convert.ToDouble(dr["LineStartZ"]));
                        var point1 = new XYZ(Convert.ToDouble(dr["LineStartX"]), Convert.ToDouble(dr["LineStartY"]), Convert.ToDouble(dr["LineStartZ"]));
                        var point2 = new XYZ(Convert.ToDouble(dr["LineEndX"]), Convert.ToDouble(dr["LineEndY"]), Convert.ToDouble(dr["LineEndZ"]));
                        var vector = (point2 - point1).Normalize();
                        // angle is zero when the segment direction is at right angles to the
                        // instance's facing. Beyond 0.001 radians, the instance is treated as not
                        // lying along this segment and Width becomes 0.
                        var angle = Math.PI / 2 - vector.AngleTo(oFamilyInstance.FacingOrientation);
                        if (Math.Abs(angle) < 0.001)
                        {
                            var segmentLine = LineUtils.NewLineBound(point1, point2);
                            var vectorTest = LineUtils.NewLineUnbound(point1, vector);
                            var rp = ProjectionUtils.GetPointProjected(vectorTest, pointd);
                            // When the instance lies within the wall width, plus the addition, of
                            // the segment's line, half its width is laid off on each side of its
                            // projected point. The two ends are then projected onto the bounded
                            // segmentLine, unlike the unbounded vectorTest used for the distance
                            // test. Centred at 5 with width 3, the ends are 3.5 and 6.5, so Width
                            // is 3.
                            if (rp.DistanceTo(pointd) <= oWall.Width + WallWidthAddition)
                            {
                                var pIn1 = rp + vector * Width / 2.0;
                                var pIn2 = rp + vector * Width / 2.0 * -1;

                                var tResult1 = ProjectionUtils.GetPointProjected(segmentLine, pIn1);
                                var tResult2 = ProjectionUtils.GetPointProjected(segmentLine, pIn2);
                                Width = tResult1.DistanceTo(tResult2);
                            }
                            else
                            {
                                // Too far from the segment's line to be an opening in this wall
                                // segment.
                                Width = 0;
                            }
                        }
                        else
                        {
                            Width = 0;
                        }
                    }
                }
                if (Height <= 0)
                    Height = 0;
                if (Width <= 0)
                    Width = 0;
            }
            catch { }
        }
        #endregion

        #region Generic Methods
        /// <summary>
        /// Curtain wal
        /// </summary>
        public static void GetCurtainWalls(UIApplication oApplication, DataTable oDataTable, Document linkedDocument = null)
        {
            // Scans wall-category elements in the active document, or in linkedDocument when one
            // is given, and adds a row with id and element for each curtain wall. When the table
            // has a Location column, the midpoint of the wall's location line goes into
            // LocationPointX/Y/Z, the columns SetDistance2HostedObject reads. Any exception for
            // one wall skips that wall entirely, row included, because Rows.Add comes last.
            ElementCategoryFilter filter1 = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            System.Collections.IEnumerator iteratorHostObjects = null;
            if (linkedDocument == null)
            {
                FilteredElementCollector collector = new FilteredElementCollector(oApplication.ActiveUIDocument.Document);
                iteratorHostObjects = collector.WherePasses(filter1).GetEnumerator();
            }
            else
            {
                FilteredElementCollector collector = new FilteredElementCollector(linkedDocument);
                iteratorHostObjects = collector.WherePasses(filter1).GetEnumerator();
            }
            while (iteratorHostObjects.MoveNext())
            {
                try
                {
                    // The category filter also returns wall types; the Wall check keeps only wall
                    // instances.
                    if (iteratorHostObjects.Current is Wall)
                    {
                        var oWall = iteratorHostObjects.Current as Wall;
                        if (oWall.WallType.Kind == WallKind.Curtain)
                        {
                            DataRow dr = oDataTable.NewRow();
                            dr["Id"] = oWall.Id.IntegerValue;
                            dr["ElementObject"] = oWall;
                            if (oDataTable.Columns.Contains("Location"))
                            {
                                LocationCurve oLocation = oWall.Location as LocationCurve;
                                var oLine = oLocation.Curve as Line;
                                // Midpoint of the two ends: (0,0,0) and (10,4,0) give (5,2,0).
                                XYZ point = (CurveUtils.GetEndPoint(oLine, 0) + CurveUtils.GetEndPoint(oLine, 1)) / 2;
                                dr["LocationPointX"] = point.X;
                                dr["LocationPointY"] = point.Y;
                                dr["LocationPointZ"] = point.Z;
                            }
                            oDataTable.Rows.Add(dr);
                        }
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// All elements (doors, windows, GenericModel) not hosted set into the room
        /// Tables in it :
        ///                 Doors
        ///                 Windows
        ///                 GenericModels
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="dsCalculation"></param>
        public static void SetNotHostedHolesData(UIApplication uiApp, ref DataSet dsCalculation)
        {
            // Builds a new NotHosted table with room, instance and host columns plus FaceOriented
            // and X/Y/Z. CalculateNotHostedHolesData appends rows from the Doors, Windows and
            // GenericModels tables in turn, and the table is then added to dsCalculation. Adding a
            // second table named NotHosted to the same data set throws, so a second call on one
            // data set fails.
            var tableNotHosted = new DataTable("NotHosted");
            tableNotHosted.Columns.Add("RoomId", typeof(int));
            tableNotHosted.Columns.Add("RoomElement", typeof(Element));
            tableNotHosted.Columns.Add("FamilyInstanceId", typeof(int));
            tableNotHosted.Columns.Add("FamilyInstanceElement", typeof(Element));
            tableNotHosted.Columns.Add("FamilyInstanceHostId", typeof(int));
            tableNotHosted.Columns.Add("FamilyInstanceHostElement", typeof(Element));
            tableNotHosted.Columns.Add("FaceOriented", typeof(bool));
            tableNotHosted.Columns.Add("X", typeof(double));
            tableNotHosted.Columns.Add("Y", typeof(double));
            tableNotHosted.Columns.Add("Z", typeof(double));
            // Clears the HostId filters that SetDistance2HostedObject leaves on these tables'
            // default views before the tables are passed on.
            dsCalculation.Tables["Doors"].DefaultView.RowFilter = "";
            dsCalculation.Tables["Windows"].DefaultView.RowFilter = "";
            dsCalculation.Tables["GenericModels"].DefaultView.RowFilter = "";
            var tableDoor = dsCalculation.Tables["Doors"];
            var tableWindow = dsCalculation.Tables["Windows"];
            var tableGenericModels = dsCalculation.Tables["GenericModels"];
            CalculateNotHostedHolesData(uiApp, ref tableDoor, ref tableNotHosted);
            CalculateNotHostedHolesData(uiApp, ref tableWindow, ref tableNotHosted);
            CalculateNotHostedHolesData(uiApp, ref tableGenericModels, ref tableNotHosted);
            dsCalculation.Tables.Add(tableNotHosted);
        }

        #endregion
    }
}
