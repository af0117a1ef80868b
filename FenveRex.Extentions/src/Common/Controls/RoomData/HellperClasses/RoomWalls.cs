/*
 * Reads a room's boundary segments through the Revit API and hands them back as a flat list, as
 * nested per-loop arrays, as the curves of one wall, or as the curve nearest a point. The curve
 * helpers all go through GetBoundarySegmentArrayArray, so one nested read of the boundary feeds
 * them. SetDistance2HostedObject adds one row per hosted family instance on a wall, with its
 * distance to a room line and a Qualified flag. SetWallData gives each row without a wall the wall
 * of a single row whose line meets it, deletes rows that stay unmatched, and then sets an interior
 * or exterior wall material on each row, filling gaps from rows of the same wall.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using AcProducts.DataBase.Product;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.ElementUtils;
using NordeMex.Geometry;

using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public partial class RoomWalls
    {
        /// <summary>
        /// get a rooms boundary segments 
        /// </summary>
        /// <param name="oRoom">The Room</param>
        /// <returns> list of boundary segments</returns>
        public static List<BoundarySegment> GetBoundarySegments(SpatialElement oRoom)
        {
            // Any exception from the Revit call or the loops is written to the debug log, and the
            // method then returns null instead of a list, so callers must check for null.
            try
            {
                List<BoundarySegment> rlBoundarySegments = new List<BoundarySegment>();
                SpatialElementBoundaryOptions rSpatialOptions = new SpatialElementBoundaryOptions();
                IList<IList<BoundarySegment>> rlistboundaries = oRoom.GetBoundarySegments(rSpatialOptions);

                // Loops are concatenated in order, so the loop a segment came from is lost; use
                // GetBoundarySegmentArrayArray when loops must stay apart.
                foreach (IList<BoundarySegment> rlist in rlistboundaries)
                {
                    foreach (BoundarySegment rBoundarySegment in rlist)
                    {
                        rlBoundarySegments.Add(rBoundarySegment);
                    }
                }

                return rlBoundarySegments;

            }
            catch (Exception rEx)
            {
                DebugUtils.WriteLine(" aaaa  " , rEx);
            }
            return null;
        }


        /// <summary>
        /// Same read as GetBoundarySegments, but keeps one BoundarySegmentArray per loop inside the
        /// outer array, preserving the loop structure; on an exception it logs and returns null.
        /// </summary>
        public static BoundarySegmentArrayArray GetBoundarySegmentArrayArray(SpatialElement oRoom)
        {
            try
            {
                BoundarySegmentArrayArray brArray = new BoundarySegmentArrayArray();
                SpatialElementBoundaryOptions rSpatialOptions = new SpatialElementBoundaryOptions();
                IList<IList<BoundarySegment>> rlistboundaries = oRoom.GetBoundarySegments(rSpatialOptions);
                foreach (IList<BoundarySegment> rlist in rlistboundaries)
                {
                    BoundarySegmentArray bsArray = new BoundarySegmentArray();
                    foreach (BoundarySegment rBoundarySegment in rlist)
                    {
                        bsArray.Append(rBoundarySegment);
                    }
                    brArray.Append(bsArray);
                }

                return brArray;

            }
            catch (Exception rEx)
            {
                DebugUtils.WriteLine(" aaaa  " , rEx);
            }
            return null;
        }
        /// <summary>
        /// Get Boundary Curves of the Room.
        /// </summary>
        public static List<Curve> GetBoundaryCurves(SpatialElement room, Wall wall)
        {
            try
            {
                List<Curve> Curves = new List<Curve>();
                // If the nested read returns null, the foreach below throws, the empty catch
                // swallows it, and the method returns null.
                BoundarySegmentArrayArray bsaa = GetBoundarySegmentArrayArray(room);
                foreach (BoundarySegmentArray bsa in bsaa)
                {
                    foreach (BoundarySegment bs in bsa)
                    {
                        if (bs.Element != null && bs.Element is Wall)
                        {
                            Wall w = bs.Element as Wall;
                            // Walls are matched by UniqueId rather than by reference, so a Wall
                            // object fetched separately still matches; a wall that bounds the room
                            // in several pieces contributes one curve per piece. A null wall makes
                            // this line throw, which also ends in null.
                            if (w != null && w.UniqueId == wall.UniqueId && bs.Curve != null)
                            {
                                Curves.Add(bs.Curve);
                            }
                        }

                    }
                }
                // No matching curve gives null rather than an empty list, so null means either no
                // segment of this wall or a swallowed error, and nothing is logged here.
                if (Curves.Count > 0) return Curves;
            }
            catch (Exception) { }
            return null;
        }
        /// <summary>
        /// Get Boundary Curve of the Room.
        /// </summary>
        public static Curve GetBoundaryCurveAtPointNearest(SpatialElement room, XYZ point)
        {
            try
            {
                // The overload without a wall is used, so every boundary curve that has an element
                // is a candidate.
                List<Curve> roomCurves = GetBoundaryCurves(room);
                // Each curve is paired with its distance to point and sorted ascending; OrderBy is
                // stable, so on a tie the earlier boundary curve wins. A null or empty curve list
                // makes this line throw, which is logged and ends in null. The second Select only
                // copies the pair and does not change the result.
                return roomCurves.Select(x => new { item = x, distance = x.Distance(point) }).OrderBy(z => z.distance).Select(r => new { item = r.item, distance = r.distance }).FirstOrDefault().item;
            }
            catch (Exception rEx)
            {
                DebugUtils.WriteLine(" aaaa  " , rEx);
            }
            return null;
        }
        /// <summary>
        /// Get Boundary Curves of the Room.
        /// </summary>
        public static List<Curve> GetBoundaryCurves(SpatialElement room)
        {
            try
            {
                List<Curve> Curves = new List<Curve>();
                BoundarySegmentArrayArray bsaa = GetBoundarySegmentArrayArray(room);
                foreach (BoundarySegmentArray bsa in bsaa)
                {
                    foreach (BoundarySegment bs in bsa)
                    {
                        // Segments whose Element is null are left out, as are segments without a
                        // curve.
                        if (bs.Element != null && bs.Curve != null)
                        {
                            Curves.Add(bs.Curve);
                        }
                    }
                }
                // As in the wall overload, an empty result is reported as null.
                if (Curves.Count > 0) return Curves;
            }
            catch (Exception) { }
            return null;
        }
        /// <summary>
        /// Sets the Distance of the Hosted Object to the room boundary depending on insertpoint and wallwidth.
        /// </summary>
        /// <param name="dtHostedObjects">Table for the HostedObjects</param>
        /// <param name="dtFamilyInstances">The FamilyInstances</param>
        /// <param name="oLine">Line von Raumecke zu Raumecke</param>
        /// <param name="oWall">Wand an Raumecke</param>
        /// <param name="oRoom">Raum</param>
        /// <param name="jointToWall">Wand mit dem die Wand einen Joint hat</param>
        public static void SetDistance2HostedObject(UIApplication uiApp, DataTable dtHostedObjects, DataTable dtFamilyInstances, Line oLine, Wall oWall, SpatialElement oRoom, int zaltezaId, Wall jointToWall = null)
        {
            // The table's DefaultView is filtered, so this RowFilter stays on that view after the
            // method returns and affects other users of dtFamilyInstances.DefaultView.
            DataView dv = dtFamilyInstances.DefaultView;
            dv.RowFilter = "HostId=" + oWall.Id.IntegerValue;
            foreach (DataRowView dr in dv)
            {
                // The location columns must hold doubles; a DBNull value makes the cast throw, and
                // nothing here catches it.
                XYZ rXYZ_FamInstPos = new XYZ((double)dr.Row["LocationPointX"], (double)dr.Row["LocationPointY"], (double)dr.Row["LocationPointZ"]);
                // The first distance is measured from the full 3D instance point to the line.
                double distanceFR = oLine.Distance(rXYZ_FamInstPos);

                DataRow drHostedObject = dtHostedObjects.NewRow();
                drHostedObject["Type"] = dtFamilyInstances.TableName;
                drHostedObject["zaltezaId"] = zaltezaId;
                // HostId takes jointToWall's id when one is given, while HostElement always keeps
                // oWall.
                drHostedObject["HostId"] = jointToWall == null ? oWall.Id.IntegerValue : jointToWall.Id.IntegerValue;
                drHostedObject["HostElement"] = oWall;
                drHostedObject["HostedId"] = dr.Row["Id"];
                drHostedObject["HostedElement"] = dr.Row["ElementObject"];
                // Qualified when the 3D distance is below the wall width. Example: width 0.5 and
                // distance 0.3 give Qualified true and Distance2Host 0.3. When neither test
                // passes, Qualified is never set and keeps the column's default.
                if (oWall.Width > distanceFR)
                {
                    drHostedObject["Qualified"] = true;
                }
                else
                {
                    // Otherwise the instance counts only if its Z lies from the line's start Z up
                    // to that Z plus the room's unbounded height minus 0.01. Example: start Z 0
                    // and height 10 allow Z from 0 to 9.99. The point is then dropped to the
                    // line's Z, so it is judged by its horizontal distance alone.
                    if (rXYZ_FamInstPos.Z >= CurveUtils.GetEndPoint(oLine, 0).Z && rXYZ_FamInstPos.Z <= CurveUtils.GetEndPoint(oLine, 0).Z + oRoom.GetUnboundedHeight() - 0.01)
                    {
                        XYZ rXYZ_FamInstPos_XY = new XYZ(rXYZ_FamInstPos.X, rXYZ_FamInstPos.Y, CurveUtils.GetEndPoint(oLine, 0).Z);
                        distanceFR = oLine.Distance(rXYZ_FamInstPos_XY);
                        if (oWall.Width > distanceFR)
                        {
                            drHostedObject["Qualified"] = true;
                            // The projected point on the line is stored only when all three
                            // columns exist. It is projected from the original 3D point, not from
                            // the flattened one.
                            if (dtHostedObjects.Columns.Contains("QualifiedX") && dtHostedObjects.Columns.Contains("QualifiedY") && dtHostedObjects.Columns.Contains("QualifiedZ"))
                            {
                                IntersectionResult projectedInsertPointResult = oLine.Project(rXYZ_FamInstPos);
                                if (projectedInsertPointResult != null)
                                {
                                    XYZ rprojectInsertPointXYZ = projectedInsertPointResult.XYZPoint;
                                    drHostedObject["QualifiedX"] = rprojectInsertPointXYZ.X;
                                    drHostedObject["QualifiedY"] = rprojectInsertPointXYZ.Y;
                                    drHostedObject["QualifiedZ"] = rprojectInsertPointXYZ.Z;
                                }
                            }
                        }
                    }
                }
                // Distance2Host stores the last distance computed: the flattened one if the height
                // test passed, otherwise the 3D one.
                drHostedObject["Distance2Host"] = distanceFR;
                dtHostedObjects.Rows.Add(drHostedObject);
            }
        }

        public static void SetWallData(UIApplication app, DataTable dtRoomsWalls, DataTable dtDisplyData)
        {
            // Only rows still lacking a WallId are worked on; each looks for exactly one wall row
            // whose line meets it.
            DataView dv = new DataView(dtRoomsWalls, "WallId is null", "", DataViewRowState.CurrentRows);
            foreach (DataRowView dr in dv)
            {
                DataRow drNew = dr.Row;
                // second records that the start-point search has already been replaced by the
                // end-point search, so the loop runs at most twice.
                bool second = false;
                // Builds a filter for wall rows whose end point matches this row's start point
                // within 0.001 on each axis, because the coordinates are doubles and exact
                // equality would rarely match. The values are put into the filter text with
                // the invariant culture, so the expression does not depend on the current culture.
                string filter = "WallId is not null AND (LineEndX - " + Convert.ToString(drNew["LineStartX"], CultureInfo.InvariantCulture) + ") > (-0.001)  AND (LineEndX - " + Convert.ToString(drNew["LineStartX"], CultureInfo.InvariantCulture) + ") < (0.001)  AND (LineEndY - " + Convert.ToString(drNew["LineStartY"], CultureInfo.InvariantCulture) + ") > (-0.001)  AND (LineEndY - " + Convert.ToString(drNew["LineStartY"], CultureInfo.InvariantCulture) + ") < (0.001)  AND (LineEndZ - " + Convert.ToString(drNew["LineStartZ"], CultureInfo.InvariantCulture) + ") > (-0.001)  AND (LineEndZ - " + Convert.ToString(drNew["LineStartZ"], CultureInfo.InvariantCulture) + ") < (0.001) ";
                while (true)
                {
                    DataView dvWall = new DataView(dtRoomsWalls, filter, "", DataViewRowState.CurrentRows);
                    // A match is used only when exactly one row fits; zero or several matches end
                    // the search and leave this row unmatched.
                    if (dvWall.Count == 1)
                    {
                        if (dvWall[0]["WallElement"] is Wall)
                        {
                            // The matched wall is copied only when Check4Gap returns true for this
                            // zaltezaId. A row that fails that check still leaves the loop, so it
                            // keeps a null WallId and is deleted below.
                            if (Check4Gap(dtRoomsWalls, int.Parse(drNew["zaltezaId"].ToString())))
                            {
                                drNew["WallId"] = dvWall[0]["WallId"];
                                drNew["WallElement"] = dvWall[0]["WallElement"];
                                drNew["WallHeight"] = dvWall[0]["WallHeight"];
                                drNew["RoomId"] = dvWall[0]["RoomId"];
                                drNew["RoomElement"] = dvWall[0]["RoomElement"];
                                // The display row with the same zaltezaId gets the WallId only when
                                // exactly one such row exists. Otherwise it stays null and is
                                // removed with the other unmatched display rows.
                                DataView dvDisp = new DataView(dtDisplyData, ("zaltezaId=" + drNew["zaltezaId"]), "", DataViewRowState.CurrentRows);
                                if (dvDisp.Count == 1)
                                {
                                    dvDisp[0]["WallId"] = drNew["WallId"];
                                }
                            }
                            break;
                        }
                        else if (second)
                        {
                            break;
                        }
                        else
                        {
                            // The second attempt looks for a wall row whose start meets this row's
                            // end, with the same 0.001 tolerance.
                            filter = "WallId is not null AND (LineStartX - " + Convert.ToString(drNew["LineEndX"], CultureInfo.InvariantCulture) + ") > (-0.001)  AND (LineStartX - " + Convert.ToString(drNew["LineEndX"], CultureInfo.InvariantCulture) + ") < (0.001)  AND (LineStartY - " + Convert.ToString(drNew["LineEndY"], CultureInfo.InvariantCulture) + ") > (-0.001)  AND (LineStartY - " + Convert.ToString(drNew["LineEndY"], CultureInfo.InvariantCulture) + ") < (0.001)  AND (LineStartZ - " + Convert.ToString(drNew["LineEndZ"], CultureInfo.InvariantCulture) + ") > (-0.001)  AND (LineStartZ - " + Convert.ToString(drNew["LineEndZ"], CultureInfo.InvariantCulture) + ") < (0.001) ";
                            second = true;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Display rows and room-wall rows still lacking a WallId are marked deleted.
            // AcceptChanges then removes them, so the material passes below see only matched rows.
            DataView dvDisplyData = new DataView(dtDisplyData, "WallId is NULL", "", DataViewRowState.CurrentRows);
            foreach (DataRowView drDispl in dvDisplyData)
            {
                drDispl.Delete();
            }

            DataView dvRoomsWalls = new DataView(dtRoomsWalls, "WallId is NULL", "", DataViewRowState.CurrentRows);
            foreach (DataRowView drDispl in dvRoomsWalls)
            {
                drDispl.Delete();
            }

            dtDisplyData.AcceptChanges();
            dtRoomsWalls.AcceptChanges();

            // Clears any RowFilter left on the default view; enumerating dtRoomsWalls.Rows is not
            // affected by views either way.
            dtRoomsWalls.DefaultView.RowFilter = "";
            foreach (DataRow drNew in dtRoomsWalls.Rows)
            {
                // Any failure for a single row, such as an unparsable coordinate or a missing
                // room, is swallowed, and the row keeps whatever Material it had.
                try
                {
                    Element el = drNew["WallElement"] as Element;
                    if (el is Wall)
                    {
                        Wall wall = drNew["WallElement"] as Wall;
                        if (wall != null)
                        {
                            if (wall.Orientation != null)
                            {
                                XYZ wallDir = wall.Orientation;
                                XYZ wallLeftDir = wallDir.Normalize();

                                // Ecke 0
                                SpatialElement mRoom = drNew["RoomElement"] as SpatialElement;
                                XYZ pt0Check = new XYZ(double.Parse(drNew["LineStartX"].ToString()),
                                                              double.Parse(drNew["LineStartY"].ToString()),
                                                              double.Parse(drNew["LineStartZ"].ToString()));

                                XYZ pt1Check = new XYZ(double.Parse(drNew["LineEndX"].ToString()),
                                                              double.Parse(drNew["LineEndY"].ToString()),
                                                              double.Parse(drNew["LineEndZ"].ToString()));

                                // The row's line direction is compared below with the wall's
                                // Orientation vector, and the line's midpoint is used as the base
                                // for the inside test.
                                XYZ checkPointDir = pt1Check - pt0Check;

                                XYZ avPt = (pt0Check + pt1Check) / 2;


                                XYZ checkPointDirNorm = checkPointDir.Normalize();

                                double Angle = checkPointDirNorm.AngleTo(wallDir);

                                // A line parallel or antiparallel to the orientation, within 0.001
                                // radians, gives no usable side test, so the row is skipped and
                                // left for the fill-in pass below.
                                if (Math.Abs(Math.PI - Angle) < 0.001 || Math.Abs(Angle) < 0.001)
                                    continue;

                                // The test point is the line's midpoint moved half the wall width
                                // against the orientation. Example: midpoint (0,0,0), orientation
                                // (0,1,0) and width 0.4 give (0,-0.2,0). If that point is inside
                                // the room, the interior material is used, otherwise the exterior
                                // one.
                                XYZ testPoint = avPt + ((wallLeftDir * wall.Width / 2) * -1);

                                int m_materialId = 0;
                                string wallMat = "";

                                if (SpatialElementUtils.IsPointInSpatialElement(mRoom, testPoint))
                                {
                                    //Raum
                                    wallMat = WallMaterials.GetWallInteriorMaterial(ref wall, ref m_materialId);
                                    drNew["Material"] = wallMat;
                                    if (dtRoomsWalls.Columns.Contains("MaterialId"))
                                        drNew["MaterialId"] = m_materialId;
                                }
                                else
                                {
                                    //Außen
                                    wallMat = WallMaterials.GetWallExteriorMaterial(ref wall, ref m_materialId);
                                    drNew["Material"] = wallMat;
                                    if (dtRoomsWalls.Columns.Contains("MaterialId"))
                                        drNew["MaterialId"] = m_materialId;
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            // Rows still lacking a material copy it from the first row, in zaltezaId order, that has
            // the same WallId and a material set.
            DataView dvRW_MatNull = new DataView(dtRoomsWalls, "Material is NULL", "zaltezaId", DataViewRowState.CurrentRows);
            // Rows still without a material copy it from the first row, in zaltezaId order, that
            // has the same WallId and a material set; a row with no such partner stays null.
            foreach (DataRowView dr_WA_ClassNull in dvRW_MatNull)
            {
                try
                {
                    DataView dvWalls = new DataView(dtRoomsWalls, "WallId=" + dr_WA_ClassNull["WallId"].ToString() + " AND Material is Not NULL", "zaltezaId", DataViewRowState.CurrentRows);
                    if (dvWalls.Count > 0)
                    {
                        dr_WA_ClassNull["Material"] = dvWalls[0]["Material"];
                        if (dtRoomsWalls.Columns.Contains("MaterialId"))
                            dr_WA_ClassNull["MaterialId"] = dvWalls[0]["MaterialId"];
                    }
                }
                catch (Exception) { }
            }

            // MaterialId is filled the same way, but the source row must also have the same
            // Material. Quotes are doubled so that a name containing an apostrophe does not break
            // the filter literal.
            if (dtRoomsWalls.Columns.Contains("MaterialId"))
            {
                DataView dvRW_MaterialIdNull = new DataView(dtRoomsWalls, "MaterialId is NULL", "zaltezaId", DataViewRowState.CurrentRows);
                foreach (DataRowView dr_WA_MaterialIdNull in dvRW_MaterialIdNull)
                {
                    try
                    {
                        DataView dvMaterialId = new DataView(dtRoomsWalls, "WallId=" + dr_WA_MaterialIdNull["WallId"].ToString() + " AND Material='" + dr_WA_MaterialIdNull["Material"].ToString().Replace("'", "''") + "' AND MaterialId is Not NULL", "zaltezaId", DataViewRowState.CurrentRows);
                        if (dvMaterialId.Count > 0)
                        {
                            dr_WA_MaterialIdNull["MaterialId"] = dvMaterialId[0]["MaterialId"];
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// One ZaltezaCheckPointRoom is stored per element id, and the first check point added for
        /// an id is kept. A null element is stored under the key -1, also once. Any exception,
        /// including a failed cast to SpatialElement, is swallowed.
        /// </summary>
        private static void AddElement(ref Dictionary<int, ZaltezaCheckPointRoom> rd, Element oElement, XYZ checkPoint)
        {
            try
            {
                if (oElement == null)
                {
                    // for new rooms
                    if (!rd.ContainsKey(-1))
                    rd.Add(-1, new ZaltezaCheckPointRoom(checkPoint, oElement as SpatialElement));
                }
                else if (!rd.ContainsKey(oElement.Id.IntegerValue))
                    rd.Add(oElement.Id.IntegerValue, new ZaltezaCheckPointRoom(checkPoint, oElement as SpatialElement));

            }
            catch (Exception) {}
        }
    }
}
