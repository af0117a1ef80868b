/*
 * Turns a room's boundary segments into paired DataTable rows and later reads those rows back to
 * size openings and detect gaps. Each segment adds one row to a display table, holding values
 * converted with the display unit type and rounded to 3 places, and one row to a rows-walls table,
 * holding raw internal lengths, endpoint coordinates and the boundary curve. The shared key is a
 * zaltezaId counter passed by ref and incremented once per segment. Check4Gap relies on that
 * numbering, and GetWidthAndHeightInWallForCurtain reads a rows-walls row's endpoints to fit a
 * curtain wall's width and height to the host wall and the room.
 */
namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using FenveRex.UnitUtilities;
using System.Data;
using System;
using System.Collections.Generic;
using System.Collections;

    public partial class RoomWalls
    {
        /// <summary>
        /// Returns the value of the first double-typed parameter named "Width", checking the
        /// instance before its family type (Symbol), so an instance value overrides the type value.
        /// Returns 0 when neither has one. The list is split on ';', so more names could be tried
        /// in order.
        /// </summary>
        private static double GetHeightByName(FamilyInstance oFamilyInstance)
        {
            string sParameterNames = "Width";
            string[] sParameterName = sParameterNames.Split(';');
            Parameter p = null;
            foreach (string s in sParameterName)
            {
                p = ParameterUtils.GetParameter(oFamilyInstance, s);
                if (p != null && p.StorageType == StorageType.Double)
                {
                    return p.AsDouble();
                }
            }
            // Reached only when the instance has no usable parameter, so the type's value is the
            // fallback.
            foreach (string s in sParameterName)
            {
                p = ParameterUtils.GetParameter(oFamilyInstance.Symbol, s);
                if (p != null && p.StorageType == StorageType.Double)
                {
                    return p.AsDouble();
                }
            }
            return 0;
        }
        /// <summary>
        /// The table must already define the zaltezaId, ElementObject, Width and Height columns.
        /// </summary>
        private static void AddFoundHostedRow(ref DataTable dtFoundHosted, int zaltezaId, Element ElementObject, double Width, double Height)
        {
            DataRow newRow = dtFoundHosted.NewRow();
            newRow["zaltezaId"] = zaltezaId;
            newRow["ElementObject"] = ElementObject;
            newRow["Width"] = Width;
            newRow["Height"] = Height;
            // NewRow gives a detached row with the table's schema; it joins the table only here,
            // after all four fields are set.
            dtFoundHosted.Rows.Add(newRow);
        }
        /// <summary>
        /// Sets Height to the vertical overlap of the host wall, the curtain wall (if any), the
        /// room and the optional HeightMax cap, and fits Width to the boundary segment in dr.
        /// Example: wall level elevation 10, base offset 0, unconnected height 12 gives [10,22]; a
        /// curtain midpoint Z of 13 with height 6 gives [13,19]; overlap [13,19]; a room at Z 10
        /// with unbounded height 8 lowers the top to 18; HeightMax 17 lowers it to 17; Height = 4.
        /// Negative results are clamped to 0.
        /// </summary>
        internal static void GetWidthAndHeightInWallForCurtain(Wall oWall, Wall oCurtainWall, Room oRoom, ref double Width, ref double Height, DataRow dr, ref double? HeightMax)
        {
            double resultMin = 0;
            double resultMax = 0;
            double oWallOffset = (double)(ParameterUtils.GetParameterValue(oWall, BuiltInParameter.WALL_BASE_OFFSET));
            double oWallUnconnectedHeight = (double)(NordeMex.ElementUtils.ParameterUtils.GetParameterValue(oWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM));
            // The host wall's vertical range starts at its level elevation plus base offset and
            // extends by its unconnected height.
            double oWallLevelOffsetAndOffset = NordeMex.ElementUtils.LevelUtils.Level(oWall).Elevation + oWallOffset;
            double oWallTotalHeightWithWallAndLevelOffset = oWallLevelOffsetAndOffset + oWallUnconnectedHeight;

            // The room must have a point location; its range runs from that point's Z up by
            // UnboundedHeight.
            LocationPoint lpoint = oRoom.Location as LocationPoint;
            double oRoomz = lpoint.Point.Z;
            double oRoomTotalHeight = oRoomz + oRoom.UnboundedHeight;
            XYZ oIntersectSecondPointOnWall = null;
            if(oCurtainWall != null)  
            {
                // Width and Height start as the curtain wall's own parameter values, and
                // GetWidthAndHeight leaves the incoming values in place for any parameter it
                // cannot read.
                GetWidthAndHeight(oCurtainWall, ref Width, ref Height);
                LocationCurve oCurtainLocationCurve = oCurtainWall.Location as LocationCurve;
                if (!(oCurtainLocationCurve.Curve is Line))
                {
                    // For a non-straight curtain wall the method returns here, so the curtain's
                    // raw parameter values are kept without clipping or clamping.
                    return;
                }
                double oDistanceGlobalHeightCurtain = (double)(ParameterUtils.GetParameterValue(oCurtainWall, BuiltInParameter.WALL_BASE_OFFSET));
                Line currentcurvecurtain = oCurtainLocationCurve.Curve as Line;
                // The location line is raised by the curtain wall's base offset, so its midpoint Z
                // marks the curtain's bottom.
                Line cutainCurve = LineUtils.NewLineBound(new XYZ(CurveUtils.GetEndPoint(currentcurvecurtain, 0).X, CurveUtils.GetEndPoint(currentcurvecurtain, 0).Y, CurveUtils.GetEndPoint(currentcurvecurtain, 0).Z + oDistanceGlobalHeightCurtain), new XYZ(CurveUtils.GetEndPoint(currentcurvecurtain, 1).X, CurveUtils.GetEndPoint(currentcurvecurtain, 1).Y, CurveUtils.GetEndPoint(currentcurvecurtain, 1).Z + oDistanceGlobalHeightCurtain));
                oIntersectSecondPointOnWall = cutainCurve.Evaluate(0.5, true);
                double resultcalccurtainz = oIntersectSecondPointOnWall.Z;
                double resultcalccurtaintotalheight = resultcalccurtainz + Height;
                // resultMin is the higher of the two bottoms and resultMax the lower of the two
                // tops, giving the overlap of the wall and curtain ranges.
                if (oWallLevelOffsetAndOffset >= resultcalccurtainz)
                {
                    resultMin = oWallLevelOffsetAndOffset;
                }
                else
                {
                    resultMin = resultcalccurtainz;
                }
                if (oWallTotalHeightWithWallAndLevelOffset >= resultcalccurtaintotalheight)
                {
                    resultMax = resultcalccurtaintotalheight;
                }
                else
                {
                    resultMax = oWallTotalHeightWithWallAndLevelOffset;
                }
                

            }
            else
            {
                // With no curtain wall, the host wall's own range is the starting span.
                resultMin = oWallLevelOffsetAndOffset;
                resultMax = oWallTotalHeightWithWallAndLevelOffset;
            }
            // Raises the bottom to the room floor and, next, lowers the top to the room top, so
            // only the part inside the room counts.
            if (resultMin <= oRoomz)
            {
                resultMin = oRoomz;
            }
            if (resultMax >= oRoomTotalHeight)
            {
                resultMax = oRoomTotalHeight;
            }

            // A null HeightMax means no cap is applied.
            if (HeightMax != null && resultMax >= HeightMax.Value && HeightMax != null)
            {
                resultMax = HeightMax.Value;
            }

            Height = resultMax - resultMin;

            if (oCurtainWall != null && oIntersectSecondPointOnWall != null)
            {
                // dr must carry the LineStart/LineEnd columns written by the row builders below; a
                // DBNull there becomes an empty string and makes double.Parse throw. The curtain
                // midpoint is moved to the segment's start Z so the comparison is made in the
                // segment's plane.
                XYZ IntersectSecondPointWallToWall = new XYZ(oIntersectSecondPointOnWall.X, oIntersectSecondPointOnWall.Y, double.Parse(dr["LineStartZ"].ToString()));
                XYZ Start = new XYZ(double.Parse(dr["LineStartX"].ToString()), double.Parse(dr["LineStartY"].ToString()), double.Parse(dr["LineStartZ"].ToString()));
                XYZ wallroomEnd = new XYZ(double.Parse(dr["LineEndX"].ToString()), double.Parse(dr["LineEndY"].ToString()), double.Parse(dr["LineEndZ"].ToString()));
                XYZ wallSecondDirection = (wallroomEnd - Start).Normalize();
                // Orientation is the curtain wall's facing direction; c near zero means it is at
                // right angles to the segment, so the curtain runs along the segment. Any other
                // angle sets Width to 0.
                double c = Math.Abs(Math.PI / 2 - wallSecondDirection.AngleTo(oCurtainWall.Orientation));
                if (c < 0.001)
                {
                    Autodesk.Revit.Creation.Application ApplicationFactory = oWall.Document.Application.Create;
                    Line wallroomLine = LineUtils.NewLineBound(Start, wallroomEnd);
                    Line wallroomunboundLine = LineUtils.NewLineUnbound(Start, wallSecondDirection);
                    XYZ PointOnCurveToRoomWalls = ProjectionUtils.GetPointProjected(wallroomunboundLine, IntersectSecondPointWallToWall);
                    // The curtain counts as lying on this segment only when its midpoint is within
                    // the host wall's thickness of the segment line; otherwise Width keeps the
                    // curtain's parameter value.
                    if (PointOnCurveToRoomWalls.DistanceTo(IntersectSecondPointWallToWall) <= oWall.Width)
                    {

                        // Two points half the curtain width either side of the projected midpoint,
                        // measured along the segment, are projected onto the bounded segment line,
                        // and their distance becomes the new Width.
                        XYZ tempIntersectSecPointOnCurveCurtainWall1 = PointOnCurveToRoomWalls + wallSecondDirection * (Width / 2);
                        XYZ tempIntersectSecPointOnCurveCurtainWall2 = PointOnCurveToRoomWalls + (wallSecondDirection * (Width / 2)) * -1;
                        XYZ PointProjectedStart = ProjectionUtils.GetPointProjected(wallroomLine, tempIntersectSecPointOnCurveCurtainWall1);
                        XYZ PointProjectedEnd = ProjectionUtils.GetPointProjected(wallroomLine, tempIntersectSecPointOnCurveCurtainWall2);
                        Width = PointProjectedStart.DistanceTo(PointProjectedEnd);
                    }
                }
                else
                {
                    Width = 0;
                }
            }
            if (Height <= 0)
            {
                Height = 0;
            }
            if (Width <= 0)
            {
                Width = 0;
            }
        }
        /// <summary>
        /// Reads the wall's width and unconnected-height parameters into the ref arguments. A value
        /// is overwritten only when the parameter exists and stores a double, so callers should
        /// preset defaults.
        /// </summary>
        public static void GetWidthAndHeight(Wall oWall, ref double Width, ref double Height)
        {
            Parameter pWidth = ParameterUtils.GetParameter(oWall, BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
            Parameter pHeight = ParameterUtils.GetParameter(oWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            if (pWidth != null && pWidth.StorageType == StorageType.Double)
                Width = pWidth.AsDouble();
            if (pHeight != null && pHeight.StorageType == StorageType.Double)
                Height = pHeight.AsDouble();

        }
        /// <summary>
        /// Returns true when the boundary segments before and after zaltezaId, within the same room,
        /// belong to the same wall. That pattern marks zaltezaId as a small gap splitting one wall.
        /// Neighbours wrap around the room's first and last zaltezaId, so the loop is treated as
        /// closed. The check relies on a room's zaltezaIds being consecutive. Any parse or lookup
        /// failure returns false.
        /// </summary>
        private static bool Check4Gap(DataTable dtRoomsWalls, int zaltezaId)
        {
            try
            {
                // The filter string is built from the integer id, and only current rows are seen.
                System.Data.DataView dvtoRW2 = new System.Data.DataView(dtRoomsWalls, "zaltezaId=" + zaltezaId, "", System.Data.DataViewRowState.CurrentRows);
                // zaltezaId must identify exactly one row; a missing or duplicate id is not treated as
                // a gap.
                if (dvtoRW2.Count != 1)
                {
                    return false;
                }
                int RoomIdRW2 = int.Parse(dvtoRW2[0]["RoomId"].ToString());
                // Sorting by zaltezaId makes the first and last rows the room's lowest and highest
                // ids, which bound the wrap-around below.
                System.Data.DataView dvtoRW3 = new System.Data.DataView(dtRoomsWalls, "RoomId=" + RoomIdRW2, "zaltezaId", System.Data.DataViewRowState.CurrentRows);
                int dvtoRW3_cnt = dvtoRW3.Count;
                if (dvtoRW3_cnt == 0)
                {
                    return false;
                }
                int dvtoRW3_first_agaid = int.Parse(dvtoRW3[0]["zaltezaId"].ToString());
                int dvtoRW3_last_agaid = int.Parse(dvtoRW3[dvtoRW3_cnt - 1]["zaltezaId"].ToString());
                System.Data.DataView dvtoRWBegin = null;
                System.Data.DataView dvtoRWEnd = null;
                // Example: for a room with ids 5..9, id 5 takes 9 as its previous neighbour and 6
                // as its next; id 9 takes 8 and 5.
                if (zaltezaId - 1 >= dvtoRW3_first_agaid)
                {
                    dvtoRWEnd = new System.Data.DataView(dtRoomsWalls, "zaltezaId=" + (zaltezaId - 1), "", System.Data.DataViewRowState.CurrentRows);
                }
                else
                {
                    dvtoRWEnd = new System.Data.DataView(dtRoomsWalls, "zaltezaId=" + dvtoRW3_last_agaid, "", System.Data.DataViewRowState.CurrentRows);
                }
                if (zaltezaId + 1 <= dvtoRW3_last_agaid)
                {
                    dvtoRWBegin = new System.Data.DataView(dtRoomsWalls, "zaltezaId=" + (zaltezaId + 1), "", System.Data.DataViewRowState.CurrentRows);
                }
                else
                {
                    dvtoRWBegin = new System.Data.DataView(dtRoomsWalls, "zaltezaId=" + dvtoRW3_first_agaid, "", System.Data.DataViewRowState.CurrentRows);
                }
                // An empty neighbour view or a row with no WallId, such as one from
                // AddRoomsWallsRowEmptyElement, throws here and ends in the catch, returning
                // false.
                int beginWallId = int.Parse(dvtoRWBegin[0]["WallId"].ToString());
                int endWallId = int.Parse(dvtoRWEnd[0]["WallId"].ToString());
                if (beginWallId == endWallId)
                {
                    return true;
                }
                return false;
            }
            catch (System.Exception) { }
            return false;
        }
        /// <summary>
        /// Adds matching rows to the display table and the calculation table for a boundary segment
        /// that has no element. Both rows share zaltezaId, which is then incremented so the next
        /// segment gets the following id; Check4Gap relies on that sequence. The display table
        /// holds values rounded to 3 places in display units, while the rows-walls table keeps raw
        /// internal values used for later geometry.
        /// </summary>
        private static void AddRoomsWallsRowEmptyElement(UIApplication uiApp, ref DataTable dtDisplyData, ref DataTable dtRoomsWalls, ref DataTable dtHostedObjects, ref DataTable dtDoors, ref DataTable dtWindows, ref DataTable dtGenericModels, ref BoundarySegment oBoundarySegment, ref int zaltezaId, ref System.Collections.IEnumerator segmentEnumerator, ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {
            DataRow RowDisplyData = dtDisplyData.NewRow();
            DataRow RowRoomsWalls = dtRoomsWalls.NewRow();
            RowDisplyData["zaltezaId"] = zaltezaId;
            RowRoomsWalls["zaltezaId"] = zaltezaId;
            // When the iterator is not on a segment, empty rows are still added, so zaltezaId
            // numbering stays continuous.
            if (segmentEnumerator.Current is BoundarySegment)
            {
                RowDisplyData["RoomId"] = oRoom.Id.IntegerValue;
                RowDisplyData["RoomElement"] = oRoom;
                RowRoomsWalls["RoomId"] = oRoom.Id.IntegerValue;
                RowRoomsWalls["RoomElement"] = oRoom;
                RowDisplyData["RoomNumber"] = oRoom.Number;
                // A null curve leaves every geometry column empty, while the row still carries the
                // room data.
                if (oBoundarySegment.Curve != null)
                {
                    RowDisplyData["CurveType"] = oBoundarySegment.Curve.ToString();
                    // Only lines and arcs get lengths and endpoints; any other curve type records
                    // just CurveType and BoundaryCurve.
                    if (oBoundarySegment.Curve is Line)
                    {
                        Line c = (oBoundarySegment.Curve as Line);
                        // Display columns hold converted, rounded values, while the matching
                        // rows-walls columns keep raw internal values for later geometry.
                        RowDisplyData["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, c.ApproximateLength), 3);    
                        RowDisplyData["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, c.Length), 3);                        
                        RowDisplyData["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        RowRoomsWalls["Length"] = c.Length;
                        RowRoomsWalls["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                        // Endpoint 0 is the start and 1 the end; GetWidthAndHeightInWallForCurtain
                        // rebuilds the segment direction from these six columns.
                        RowRoomsWalls["LineStartX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 0).X;
                        RowRoomsWalls["LineStartY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 0).Y;
                        RowRoomsWalls["LineStartZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 0).Z;
                        RowRoomsWalls["LineEndX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 1).X;
                        RowRoomsWalls["LineEndY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 1).Y;
                        RowRoomsWalls["LineEndZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 1).Z;
                    }
                    else if (oBoundarySegment.Curve is Arc)
                    {
                        Arc arc = (oBoundarySegment.Curve as Arc);
                        RowDisplyData["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, arc.ApproximateLength), 3);
                        RowDisplyData["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, arc.Length), 3);
                        RowDisplyData["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);
                        
                        RowRoomsWalls["Length"] = arc.Length;
                        RowRoomsWalls["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                        RowRoomsWalls["LineStartX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 0).X;
                        RowRoomsWalls["LineStartY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 0).Y;
                        RowRoomsWalls["LineStartZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 0).Z;
                        RowRoomsWalls["LineEndX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 1).X;
                        RowRoomsWalls["LineEndY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 1).Y;
                        RowRoomsWalls["LineEndZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 1).Z;
                    }
                    // The curve itself is kept so later code can work with the exact geometry
                    // rather than the stored coordinates.
                    RowRoomsWalls["BoundaryCurve"] = oBoundarySegment.Curve;
                }
            }
            dtDisplyData.Rows.Add(RowDisplyData);
            dtRoomsWalls.Rows.Add(RowRoomsWalls);
            zaltezaId++;
        }
        /// <summary>
        /// Same row pair as AddRoomsWallsRowEmptyElement, but for a segment bounded by a model
        /// curve, whose id and element are stored in the WallId and WallElement columns. Check4Gap
        /// then treats two segments of one model curve like two segments of one wall.
        /// </summary>
        private static void AddRoomsModelCurveRow(UIApplication uiApp, ref DataTable dtDisplyData, ref DataTable dtRoomsWalls, ref DataTable dtHostedObjects, ref DataTable dtDoors, ref DataTable dtWindows, ref DataTable dtGenericModels, ref BoundarySegment oBoundarySegment, ref int zaltezaId, ref System.Collections.IEnumerator segmentEnumerator, ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {
            DataRow RowDisplyData = dtDisplyData.NewRow();
            DataRow RowRoomsWalls = dtRoomsWalls.NewRow();
            // The segment's element must be a ModelCurve; otherwise mc is null and the next id
            // lookup throws before any row is added.
            ModelCurve mc = oBoundarySegment.Element as ModelCurve;
            // The element type text is written only to the display table.
            RowDisplyData["ElementType"] = oBoundarySegment.Element.ToString();

            RowDisplyData["WallId"] = mc.Id.IntegerValue;
            RowDisplyData["WallElement"] = mc;
            RowRoomsWalls["WallId"] = mc.Id.IntegerValue;
            RowRoomsWalls["WallElement"] = mc;
            // WallHeight is set only when the curve exposes this height parameter as a double;
            // otherwise the column stays empty.
            Parameter pHeight = ParameterUtils.GetParameter(mc, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            if (pHeight != null && pHeight.StorageType == StorageType.Double)
                RowRoomsWalls["WallHeight"] = pHeight.AsDouble();
            RowDisplyData["zaltezaId"] = zaltezaId;
            RowRoomsWalls["zaltezaId"] = zaltezaId;
            // The room and geometry columns are filled as in AddRoomsWallsRowEmptyElement,
            // including the empty-row case when the enumerator is not on a segment.
            if (segmentEnumerator.Current is BoundarySegment)
            {
                RowDisplyData["RoomId"] = oRoom.Id.IntegerValue;
                RowDisplyData["RoomElement"] = oRoom;
                RowRoomsWalls["RoomId"] = oRoom.Id.IntegerValue;
                RowRoomsWalls["RoomElement"] = oRoom;
                RowDisplyData["RoomNumber"] = oRoom.Number;
                if (oBoundarySegment.Curve != null)
                {
                    RowDisplyData["CurveType"] = oBoundarySegment.Curve.ToString();
                    if (oBoundarySegment.Curve is Line)
                    {
                        Line c = (oBoundarySegment.Curve as Line);
                        RowDisplyData["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, c.ApproximateLength), 3);
                        RowDisplyData["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, c.Length), 3);
                        RowDisplyData["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        RowRoomsWalls["Length"] = c.Length;
                        RowRoomsWalls["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                        RowRoomsWalls["LineStartX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 0).X;
                        RowRoomsWalls["LineStartY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 0).Y;
                        RowRoomsWalls["LineStartZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 0).Z;
                        RowRoomsWalls["LineEndX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 1).X;
                        RowRoomsWalls["LineEndY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 1).Y;
                        RowRoomsWalls["LineEndZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(c, 1).Z;
                    }
                    else if (oBoundarySegment.Curve is Arc)
                    {
                        Arc arc = (oBoundarySegment.Curve as Arc);
                        RowDisplyData["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, arc.ApproximateLength), 3);
                        RowDisplyData["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, arc.Length), 3);
                        RowDisplyData["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        RowRoomsWalls["Length"] = arc.Length;
                        RowRoomsWalls["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                        RowRoomsWalls["LineStartX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 0).X;
                        RowRoomsWalls["LineStartY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 0).Y;
                        RowRoomsWalls["LineStartZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 0).Z;
                        RowRoomsWalls["LineEndX"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 1).X;
                        RowRoomsWalls["LineEndY"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 1).Y;
                        RowRoomsWalls["LineEndZ"] = NordeMex.Geometry.CurveUtils.GetEndPoint(arc, 1).Z;
                    }
                    RowRoomsWalls["BoundaryCurve"] = oBoundarySegment.Curve;
                }
            }
            dtDisplyData.Rows.Add(RowDisplyData);
            dtRoomsWalls.Rows.Add(RowRoomsWalls);
            // The counter advances once per segment so the next segment gets the following id,
            // keeping a room's ids consecutive for Check4Gap.
            zaltezaId++;
        }
    

    }
}
