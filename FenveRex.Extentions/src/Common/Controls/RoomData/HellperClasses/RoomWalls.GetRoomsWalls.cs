/*
 * Reads the boundary segments of Revit rooms and turns them into DataSet tables of wall, opening
 * and ceiling data, along with helpers that sample points or merge lines around that work. Both
 * GetRoomsWalls overloads walk every room, then every boundary loop, then every segment, and pass
 * each segment to row-building helpers. A single zaltezaId counter is threaded through those
 * helpers by ref, so calculation rows and display rows share one key. Both overloads first check
 * that room boundaries are measured at wall finish. CalculateNotHosted probes the document for
 * spatial elements at points beside an element's bounding box, and GetBoundaryLineFull merges a
 * room's chained boundary lines along one wall into one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;


using NordeMex.Geometry;
using NordeMex.ElementUtils;
using NordeMex.MepUtils;
using NordeMex.DebugUtilities;
using Tallenex.Mui;
using FenveRex.Extentions.Utilities;
 

namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public partial class RoomWalls
    {
        /// <summary>
        /// Finds the spatial elements beside an element by querying points moved one calculation
        /// step along orient from its bounding box. Two opposite box corners are probed first. The
        /// full scan of two corner columns and the columns between them runs only when those probes
        /// gave more than one entry or the element is a wall, so for other elements with at most
        /// one entry the corners alone decide the result. Each hit goes through AddElement into the
        /// returned dictionary, which stays empty when nothing is found.
        /// </summary>
        private static Dictionary<int, ZaltezaCheckPointRoom> CalculateNotHosted(UIApplication uiApp, Element oElement, BoundingBoxXYZ bb, XYZ orient)
        {
            Dictionary<int, ZaltezaCheckPointRoom> returnList = new Dictionary<int, ZaltezaCheckPointRoom>();

            Phase phase = PhaseUtils.GetPhase(oElement);
            // Every probe point is shifted by this same offset along orient, so samples fall
            // beside the element in that direction; all lookups use the single phase read above.
            XYZ pointMin = bb.Min + orient * NOT_HOSTED_HOLES_CALCULATION_STEP;
            SpatialElement elementMin = SpatialElementUtils.GetSpatialElementAtPoint(uiApp.ActiveUIDocument.Document, phase, pointMin, false);
            AddElement(ref returnList, elementMin, pointMin);

            XYZ pointMax = bb.Max + orient * NOT_HOSTED_HOLES_CALCULATION_STEP;
            SpatialElement elementMax = SpatialElementUtils.GetSpatialElementAtPoint(uiApp.ActiveUIDocument.Document, phase, pointMax, false);
            AddElement(ref returnList, elementMax, pointMax);
            
            if ((returnList.Count > 1) | (oElement is Wall))
            {
                // This is the first vertical column, rising from bb.Min to the top of the box.
                // Sampling starts at i = 1 because the bottom corner was already probed. With a
                // step of 0.5 and a box 3 high, i = 1..6 samples heights 0.5 to 3.0, and i = 7
                // gives 3.5, which is above the top and breaks. The 99999 bound only caps the
                // loop.
                XYZ linePoint1 = bb.Min;
                XYZ linePoint2 = new XYZ(bb.Min.X, bb.Min.Y, bb.Max.Z);
                XYZ lineVector = linePoint2 - linePoint1;
                XYZ lineDirection = lineVector.Normalize();

                // A box with no height gives a zero direction, and this guard skips the column
                // instead of sampling the same point until the loop cap.
                if (lineDirection.IsAlmostEqualTo(XYZ.Zero) == false)
                {
                    for (int i = 1; i <= 99999; i++)
                    {
                        // A lookup that throws at one point is swallowed, so the scan moves on to
                        // the next height.
                        try
                        {
                            XYZ point = linePoint1 + lineDirection * NOT_HOSTED_HOLES_CALCULATION_STEP * i;
                            if (point.Z > linePoint2.Z) break;
                            XYZ pointExist = point + orient * NOT_HOSTED_HOLES_CALCULATION_STEP;
                            SpatialElement elementExist = SpatialElementUtils.GetSpatialElementAtPoint(uiApp.ActiveUIDocument.Document, phase, pointExist, false);
                            AddElement(ref returnList, elementExist, pointExist);
                        }
                        catch (Exception) { }
                    }//for
                }

                // The second column stands at the opposite corner, from (Max.X, Max.Y, Min.Z) up
                // to bb.Max, and is sampled the same way.
                linePoint1 = new XYZ(bb.Max.X, bb.Max.Y, bb.Min.Z);
                linePoint2 = bb.Max;
                lineVector = linePoint2 - linePoint1;
                lineDirection = lineVector.Normalize();

                if (lineDirection.IsAlmostEqualTo(XYZ.Zero) == false)
                {
                    for (int i = 1; i <= 99999; i++)
                    {
                        try
                        {
                            XYZ point = linePoint1 + lineDirection * NOT_HOSTED_HOLES_CALCULATION_STEP * i;
                            if (point.Z > linePoint2.Z) break;
                            XYZ pointExist = point + orient * NOT_HOSTED_HOLES_CALCULATION_STEP;
                            SpatialElement elementExist = SpatialElementUtils.GetSpatialElementAtPoint(uiApp.ActiveUIDocument.Document, phase, pointExist, false);
                            AddElement(ref returnList, elementExist, pointExist);
                        }
                        catch (Exception) { }
                    }//for
                }

                // This is the diagonal of the box's bottom face, from bb.Min to the point below
                // bb.Max; its length decides how many interior columns are scanned.
                XYZ point1 = bb.Min;
                XYZ point2 = new XYZ(bb.Max.X, bb.Max.Y, bb.Min.Z);
                double distance = point1.DistanceTo(point2);

                // Interior columns are scanned only when the diagonal is longer than one step;
                // smaller boxes rely on the two corner columns.
                if (distance > NOT_HOSTED_HOLES_CALCULATION_STEP)
                {
                    XYZ pointMinZ = new XYZ(bb.Min.X, bb.Min.Y, bb.Max.Z);
                    
                    XYZ lineVectorOrg = point2 - point1;
                    XYZ lineDirectionOrg = lineVectorOrg.Normalize();

                    for (int i = 1; i <= 99999; i++)
                    {
                        try
                        {
                            // Columns are placed one step apart along the diagonal, starting at i
                            // = 1 so the bb.Min column is not repeated. For a diagonal of 2.3 and
                            // a step of 0.5, columns sit at 0.5, 1.0, 1.5 and 2.0, and i = 5
                            // breaks at 2.5.
                            if (NOT_HOSTED_HOLES_CALCULATION_STEP * i > distance) break;

                            // Each column runs from the diagonal point at floor level to the
                            // matching point at the box's top, both moved by the same amount along
                            // the diagonal, so its direction is straight up.
                            linePoint1 = point1 + lineDirectionOrg * NOT_HOSTED_HOLES_CALCULATION_STEP * i;
                            linePoint2 = pointMinZ + lineDirectionOrg * NOT_HOSTED_HOLES_CALCULATION_STEP * i;
                            lineVector = linePoint2 - linePoint1;
                            lineDirection = lineVector.Normalize();

                            if (lineDirection.IsAlmostEqualTo(XYZ.Zero) == false)
                            {
                                // The inner loop repeats the vertical sampling used above. Its own
                                // try lets one bad point fail without dropping the rest of the
                                // column.
                                for (int j = 1; j <= 99999; j++)
                                {
                                    try
                                    {
                                        XYZ point = linePoint1 + lineDirection * NOT_HOSTED_HOLES_CALCULATION_STEP * j;
                                        if (point.Z > linePoint2.Z) break;
                                        XYZ pointExist = point + orient * NOT_HOSTED_HOLES_CALCULATION_STEP;
                                        SpatialElement elementExist = SpatialElementUtils.GetSpatialElementAtPoint(uiApp.ActiveUIDocument.Document, phase, pointExist, false);
                                        AddElement(ref returnList, elementExist, pointExist);
                                    }
                                    catch (Exception) { }

                                }//for
                            }
                        }
                        catch (Exception) { }

                    }//for i
                }
            }


            return returnList;

        }


        /// <summary>
        /// Returns one straight line covering a room's whole boundary along a wall, or null when
        /// that boundary is not a single run of straight pieces. The curves come from
        /// GetBoundaryCurves. A lone curve is returned as it is. Several curves must all be lines
        /// that join end to start in list order, within 0.0001. The result runs from the first
        /// line's start to the last line's end, so (0,0)-(2,0) and (2,0)-(5,0) give (0,0)-(5,0). A
        /// null or empty list, a gap, a non-line piece or any exception gives null.
        /// </summary>
        public static Line GetBoundaryLineFull(SpatialElement room, Autodesk.Revit.DB.Wall wall)
        {
            try
            {
                var pList = GetBoundaryCurves(room, wall);
                if (pList != null)
                {
                    if (pList.Count == 1)
                    {
                        // Because of the as cast, a lone arc or other non-line curve comes back as
                        // null.
                        return pList[0] as Line;

                    }
                    if (pList.Count > 1)
                    {
                        if (pList[0] is Line)
                        {
                            Line line_01 = pList[0] as Line;
                            XYZ point_01 = line_01.GetEndPoint(0);
                            XYZ point_02 = null;

                            for (int i = 1; i <= pList.Count - 1; i++)
                            {
                                if (pList[i] is Line)
                                {
                                    Line line_02 = pList[i] as Line;
                                    // Each piece is compared with the previous one, held in
                                    // line_01, so the chain is checked one joint at a time.
                                    double gap = line_02.GetEndPoint(0).DistanceTo(line_01.GetEndPoint(1));

                                    if (Math.Abs(gap) < 0.0001)
                                    {
                                        // point_02 tracks the end of the last joined piece and
                                        // becomes the far end of the merged line.
                                        point_02 = line_02.GetEndPoint(1);
                                        line_01 = line_02.Clone() as Line;
                                        continue;
                                    }
                                    else return null;//oba segmenty vedlaci nemaji stene body - spatny prubeh = v jedne smycce dat
                                }
                                else return null;//pokud neni ve 2 a vyssich prvcich line - nejedna se o rovnou element
                            }

                            if (point_02 != null)
                            {
                                return LineUtils.NewLineBound(point_01, point_02);
                            }
                            else return null;
                        }
                        else return null;
                    }
                }

            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }


        /// <summary>
        /// Builds the calculation DataSet for the rooms in roomList. Each boundary segment that has
        /// an element gets a Walls row built here, and segments without an element go to
        /// AddRoomsWallsRowEmptyElement. Unlike the display overload, it creates no display table
        /// and loads no family instances, ceilings or areas. It returns null when the user declines
        /// to continue, and roomList is only read.
        /// </summary>
        public static DataSet GetRoomsWalls(UIApplication uiApp, ref List<Room> roomList)
        {
            // Wall data depends on room boundaries being measured at wall finish. With any other
            // setting the user is asked whether to continue: No returns null, and Yes goes on with
            // the current setting.
            if (AreaVolumeSettingsUtils.GetSpatialElementBoundaryLocation(uiApp.ActiveUIDocument.Document, SpatialElementType.Room) != SpatialElementBoundaryLocation.Finish)
            {
                DialogResult dialogResult;
                dialogResult = System.Windows.Forms.MessageBox.Show(Localization.GetString("messageRoomAreaComputation"), Localization.GetString("globalCaptionValue"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (dialogResult == DialogResult.No) return null;

            }

            int zaltezaId = 1;
            // dut stays in metres here, since this overload never reads the document's units.
            DisplayUnitType dut = DisplayUnitType.DUT_METERS;

            DataSet dsCalculation = new DataSet("Calculation");

            DataTable dtRooms = new DataTable("Rooms");
            DataTable dtWalls = GetWallsDTStructure();
            DataTable dtDoors = GetDoorsDTStructure();
            // Windows and GenericModels are clones of the Doors structure, so the three opening
            // tables share one column layout and differ only by name.
            DataTable dtWindows = dtDoors.Clone();
            dtWindows.TableName = "Windows";
            DataTable dtGenericModels = dtDoors.Clone();
            dtGenericModels.TableName = "GenericModels";
            DataTable dtHostedObjects = GetHostedObjectsDTStructure();
            DataTable dtCeilings = GetRoomCeilingsDTStructure();

            // Tables are added in this fixed order. The Rooms table gets no columns or rows in
            // this method.
            dsCalculation.Tables.Add(dtRooms);
            dsCalculation.Tables.Add(dtWalls);
            dsCalculation.Tables.Add(dtHostedObjects);
            dsCalculation.Tables.Add(dtDoors);
            dsCalculation.Tables.Add(dtWindows);
            dsCalculation.Tables.Add(dtGenericModels);
            dsCalculation.Tables.Add(dtCeilings);

            // Both columns are added only when GetWallsDTStructure has not already defined them,
            // so a structure that already has them does not throw on a duplicate name.
            if (dtWalls.Columns.Contains("BoundarySegmentCurve") == false) dtWalls.Columns.Add("BoundarySegmentCurve", typeof(Curve));
            if (dtWalls.Columns.Contains("BoundarySegmentElementTypeName") == false) dtWalls.Columns.Add("BoundarySegmentElementTypeName");

            foreach (Room room in roomList)
            {
                Autodesk.Revit.DB.BoundarySegmentArrayArray bdsaa = GetBoundarySegmentArrayArray(room);

                if (bdsaa != null)
                {
                    foreach (object boundaryLoop in bdsaa)
                    {
                        if (boundaryLoop is Autodesk.Revit.DB.BoundarySegmentArray)
                        {
                            Autodesk.Revit.DB.BoundarySegmentArray bdsa = boundaryLoop as Autodesk.Revit.DB.BoundarySegmentArray;
                            System.Collections.IEnumerator segmentEnumerator = bdsa.GetEnumerator();
                            while (segmentEnumerator.MoveNext())
                            {
                                Autodesk.Revit.DB.BoundarySegment bds = segmentEnumerator.Current as Autodesk.Revit.DB.BoundarySegment;
                                
                                if (bds.Element != null)
                                {

                                    DataRow drIn = dtWalls.NewRow();
                                    Element element = bds.Element;
                                    drIn["WallId"] = element.Id.IntegerValue;
                                    drIn["WallElement"] = element;
                                    drIn["BoundarySegmentElementTypeName"] = element.ToString();
                                    // zaltezaId numbers rows consecutively across all rooms and later
                                    // links display rows to calculation rows. It must only
                                    // increase after a row is actually added.
                                    drIn["zaltezaId"] = zaltezaId;

                                    if (segmentEnumerator.Current is Autodesk.Revit.DB.BoundarySegment)
                                    {
                                            drIn["RoomId"] = room.Id.IntegerValue;
                                            drIn["RoomElement"] = room;
                                        // Curve data is filled only when the segment has a curve.
                                        // Lines store their length and both end points in API
                                        // internal units. Arcs store only their length. Other
                                        // curve kinds keep just CurveType and the curve, and their
                                        // other columns stay unset.
                                        if (bds.Curve != null)
                                        {
                                             drIn["CurveType"] = bds.Curve.ToString();
                                            drIn["BoundarySegmentCurve"] = bds.Curve;
                                            if (bds.Curve is Line)
                                            {
                                                Line line = bds.Curve as Line;
                                                drIn["Length"] = line.Length;
                                                // RoomUnboundedHeight is written only together with
                                                // Length, so rows without a line or arc curve also
                                                // lack the room height.
                                                drIn["RoomUnboundedHeight"] = room.UnboundedHeight;
                                                drIn["LineStartX"] = line.GetEndPoint(0).X;
                                                drIn["LineStartY"] = line.GetEndPoint(0).Y;
                                                drIn["LineStartZ"] = line.GetEndPoint(0).Z;
                                                drIn["LineEndX"] = line.GetEndPoint(1).X;
                                                drIn["LineEndY"] = line.GetEndPoint(1).Y;
                                                drIn["LineEndZ"] = line.GetEndPoint(1).Z;

                                            }
                                            else if (bds.Curve is Arc)
                                            {
                                                Arc arc = bds.Curve as Arc;
                                                drIn["Length"] = arc.Length;
                                                drIn["RoomUnboundedHeight"] = room.UnboundedHeight;
                                            }

                                            }
                                    }
                                    // The row is added whatever its curve type, and the counter
                                    // advances only after that.
                                    dtWalls.Rows.Add(drIn);
                                    zaltezaId++;

                                }
                                else
                                {
                                    // A foreach variable cannot be passed by ref, so the room is
                                    // first copied into a local. The helper also gets zaltezaId by
                                    // ref, so any rows it adds continue the same numbering.
                                    Room roomCurrent = room;
                                    AddRoomsWallsRowEmptyElement(uiApp, ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels, ref bds, ref zaltezaId, ref segmentEnumerator, ref roomCurrent, dut);
                                }

                            }//while (segmentEnumerator.MoveNext())
                        }//if (boundaryLoop is BoundarySegmentArray)
                    }//foreach (object boundaryLoop in bdsaa)
                }//if (bdsaa != null)
            }//foreach (Room room in roomList)

            // SetWallData runs once, after all rooms are processed, over the complete Walls table.
            SetWallData(uiApp, dtWalls);

            // The row filters are reset so the tables are returned with every row visible through
            // their default views.
            dtDoors.DefaultView.RowFilter = "";
            dtHostedObjects.DefaultView.RowFilter = "";



            return dsCalculation;
        }//GetRoomsWalls

        /// <summary>
        /// Builds both the calculation tables and a RoomCurves display table for the rooms in
        /// dtSelection, whose ElementObject column must hold Room objects. Returns false without
        /// prompting when the boundary check is on and the setting is not finish, and true after a
        /// full run. dsDisplyData must not already hold a table named RoomCurves, or adding it
        /// throws. analyseRooms adds model-curve boundary rows and skips the curtain-wall option;
        /// consolidateWalls merges wall lengths at the end.
        /// </summary>
        public static bool GetRoomsWalls(UIApplication uiApp, ref DataSet dsDisplyData, ref DataTable dtSelection, WallCalculationMetod oWallCalculationMetod, bool analyseRooms = false, bool consolidateWalls = true, DataSet dsCalculation = null, bool checkVolumeCalculationSetting = true)
        {
            if ((checkVolumeCalculationSetting) && (AreaVolumeSettingsUtils.GetSpatialElementBoundaryLocation(uiApp.ActiveUIDocument.Document, SpatialElementType.Room) != SpatialElementBoundaryLocation.Finish)) return false;
            int zaltezaId = 1;


           
            Parameter parDependency = null;
            DisplayUnitType dut = DisplayUnitType.DUT_METERS;
            // These are the area display units of the document, passed to the area calculation and
            // to the ceiling and floor rows.
            DisplayUnitType dutWall = uiApp.ActiveUIDocument.Document.GetUnits().GetFormatOptions(UnitType.UT_Area).DisplayUnits;
            ////
            //// Calculation DataSet
            ////
            Room oRoom = null;

            
            // The calculation tables are created new on every call, with the same layout as in the
            // other overload.
            dsCalculation = new DataSet("Calculation");

            DataTable dtRooms = new DataTable("Rooms");
            DataTable dtWalls = GetWallsDTStructure();
            DataTable dtDoors = GetDoorsDTStructure(); 
            DataTable dtWindows = dtDoors.Clone();
            dtWindows.TableName = "Windows";
            DataTable dtGenericModels = dtDoors.Clone();
            dtGenericModels.TableName = "GenericModels";
            DataTable dtHostedObjects = GetHostedObjectsDTStructure();
            DataTable dtCeilings = GetRoomCeilingsDTStructure();

            dsCalculation.Tables.Add(dtRooms);
            dsCalculation.Tables.Add(dtWalls);
            dsCalculation.Tables.Add(dtHostedObjects);
            dsCalculation.Tables.Add(dtDoors);
            dsCalculation.Tables.Add(dtWindows);
            dsCalculation.Tables.Add(dtGenericModels);
            dsCalculation.Tables.Add(dtCeilings);
            
            ////
            ////Display
            ////
            DataTable dtDisplay = new DataTable("RoomCurves");
            // zaltezaId is the key shared with the calculation Walls rows; after the calculations,
            // values are copied between the two tables by matching on it.
            dtDisplay.Columns.Add("zaltezaId", typeof(int));
            dtDisplay.Columns.Add("RoomId", typeof(int));
            dtDisplay.Columns.Add("RoomElement", typeof(Element));
            dtDisplay.Columns.Add("RoomNumber");
            dtDisplay.Columns.Add("RoomUnboundedHeight", typeof(double));
            dtDisplay.Columns.Add("CurveType");
            dtDisplay.Columns.Add("ApproximateLength", typeof(double));
            dtDisplay.Columns.Add("Length", typeof(double));
            dtDisplay.Columns.Add("CalculatingHeigth", typeof(double));
            dtDisplay.Columns.Add("ElementType");
            dtDisplay.Columns.Add("WallId", typeof(int));
            dtDisplay.Columns.Add("WallElement", typeof(Element));
            dtDisplay.Columns.Add("WallTypeName");
            dtDisplay.Columns.Add("WallTypeElement", typeof(Element));
            dtDisplay.Columns.Add("AreaBrutto", typeof(double));
            dtDisplay.Columns.Add("AreaNetto", typeof(double));
            dtDisplay.Columns.Add("Material");

            dsDisplyData.Tables.Add(dtDisplay);


            
            // Openings are loaded before any room is processed, so they are in place for the row
            // helpers and for SetNotHostedHolesData. Rectangular wall openings join the
            // GenericModels table; a failure while loading them is ignored and the run goes on
            // without them.
            GetFamilyInstances(uiApp, BuiltInCategory.OST_Doors, dtDoors);
            GetFamilyInstances(uiApp, BuiltInCategory.OST_Windows, dtWindows);
            GetFamilyInstances(uiApp, BuiltInCategory.OST_GenericModel, dtGenericModels);
            try
            {
                GetFamilyInstances(uiApp, BuiltInCategory.OST_SWallRectOpening, dtGenericModels);
                GetFamilyInstances(uiApp, BuiltInCategory.OST_ArcWallRectOpening, dtGenericModels);
            }
            catch
            {


            }
            GetRoomCeilings(uiApp, ref  dtCeilings);
            if (analyseRooms == false)
            {
                // Curtain walls are loaded into the Windows table only on a normal run and only
                // when the compact settings enable CurtainWallAsWindow; a null settings object
                // skips this step.
                RoomsData roomData = RoomsData.init(true, "_RoomDataCompact.xml");
                if  (roomData != null) 
                    if (roomData.GetPropertyValue("CurtainWallAsWindow") == true)
                        GetCurtainWalls(uiApp, dtWindows);
            }

            // This step works on the whole calculation set, after the door, window and generic
            // model tables have been filled.
            SetNotHostedHolesData(uiApp, ref dsCalculation);

           

            // The documents gathered here, before the room loop, are later passed to
            // CalculateArea.
            List<Document> allActiveDocuments = DocumentUtils.GetAllDocuments(uiApp.ActiveUIDocument.Document);
            foreach (DataRow drSelection in dtSelection.Rows)
            {
                
                oRoom = drSelection["ElementObject"] as Room;

                // Rooms with an area below 0.001 get no rows. This includes unplaced or unenclosed
                // rooms, since Revit reports zero area for them.
                if (oRoom.Area >= 0.001)
                {
                    // Only rooms that belong to the active document are processed; rooms from
                    // other documents are passed over.
                    if (DocumentUtils.IsActiveUIDocument(uiApp, oRoom.Document)) // check, jestli je current document je v seznamu povolenych
                    {
                        Autodesk.Revit.DB.BoundarySegmentArrayArray bdsaa = GetBoundarySegmentArrayArray(oRoom);

                        foreach (object boundaryLoop in bdsaa)
                        {

                            if (boundaryLoop is Autodesk.Revit.DB.BoundarySegmentArray)
                            {
                                // dut is taken once, from the first room that has a boundary loop.
                                // It is the document's length display unit, or millimetres if
                                // the volume parameter is missing, and it is used for every later room.
                                if (parDependency == null)
                                {
                                    parDependency = ParameterUtils.GetParameter(oRoom, BuiltInParameter.ROOM_VOLUME);
                                    if (parDependency == null) dut = DisplayUnitType.DUT_MILLIMETERS;
                                    else dut = uiApp.ActiveUIDocument.Document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
                                }


                                Autodesk.Revit.DB.BoundarySegmentArray bdsa = boundaryLoop as Autodesk.Revit.DB.BoundarySegmentArray;
                                System.Collections.IEnumerator segmentEnumerator = bdsa.GetEnumerator();
                                while (segmentEnumerator.MoveNext())
                                {

                                    Autodesk.Revit.DB.BoundarySegment bds = segmentEnumerator.Current as Autodesk.Revit.DB.BoundarySegment;
                                    // Wall segments always get rows, and model-curve segments get
                                    // rows only with analyseRooms. Segments of other element kinds
                                    // are skipped, while segments with no element go to the
                                    // empty-element helper.
                                    if (bds.Element != null)
                                    {
                                        if (bds.Element is Wall)
                                        {
                                            AddRoomsWallsRow(uiApp, ref dtDisplay, ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels, ref bds, ref zaltezaId, ref segmentEnumerator, ref oRoom, dut);
                                        }
                                        else if (analyseRooms & bds.Element is ModelCurve)
                                        {
                                            AddRoomsModelCurveRow(uiApp, ref dtDisplay, ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels, ref bds, ref zaltezaId, ref segmentEnumerator, ref oRoom, dut);
                                        }
                                    }
                                    else AddRoomsWallsRowEmptyElement(uiApp, ref dtDisplay, ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels, ref bds, ref zaltezaId, ref segmentEnumerator, ref oRoom, dut);

                             }//while (segmentEnumerator.MoveNext())
                            }//if (boundaryLoop is BoundarySegmentArray)

                        }//foreach (object boundaryLoop in bdsaa)

                        // Ceilings and floors are added after the room's wall rows, so their zaltezaId
                        // values follow those walls.
                        AddCeilingsAndFloors(uiApp, oRoom, ref dtDisplay, ref dtWalls, ref zaltezaId, dut, dutWall);
                    }//if (DocumentUtils.IsActiveUIDocument(uiApp, oRoom.Document)) 
                }//if (oRoom.Area >= 0.001) 

            }//foreach (DataRow drSelection in dtSelection.Rows)

            dtDoors.DefaultView.RowFilter = "";
            // Wall data is set only after every room has been added; areas and heights are then
            // calculated on the complete tables.
            SetWallData(uiApp, dtWalls, dtDisplay);

            CalculateArea(allActiveDocuments, dutWall, ref dsCalculation, oWallCalculationMetod);
            CalculateHeigth(dut, ref dtWalls);

            //Alternativní data v DataGridDisplay se dosazují uvaha vyber standard, ale pri zmene nastaveni se vola recalculation vztazena ke calculation dataSet
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtDisplay, "zaltezaId", "AreaBruttoDisplay", "AreaBrutto", -1);
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtDisplay, "zaltezaId", "AreaNettoDisplay", "AreaNetto", -1);
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtDisplay, "zaltezaId", "CalculatingHeigthDisplay", "CalculatingHeigth", -1);
            // Material is matched on zaltezaId like the three numeric columns above, and all four
            // copies run after the area and height calculations.
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtDisplay, "zaltezaId", "Material", "Material", -1);

            dtHostedObjects.DefaultView.RowFilter = "";
            // Consolidation runs last, on the finished wall and display rows, and is skipped when
            // consolidateWalls is false.
            if (consolidateWalls) ConsolidateWallLengthsByVector(ref dtWalls, ref dtDisplay);
            return true;

        }//GetRoomsWalls

 

        /// <summary>
        /// Extrudes the loops built from movedLines upward by distance, then collects the roofs,
        /// floors and ceilings that intersect that solid. For each face where such an element
        /// overlaps the extrusion, a chord from the first boundary point to the farthest one gives
        /// a midpoint. A line through that midpoint, along the face normal, is then intersected
        /// with roomClosedShellSolid.
        /// </summary>
        private static void GetElements_NotWorking(Room room, ref ElementFaceList es, List<List<Curve>> movedLines, double distance, Solid roomClosedShellSolid)
        {
            Document doc = room.Document;

            List<CurveLoop> curveLoopList = CurveArrayUtils.GetCurveLoopListMax(movedLines);

            // We create extrusion geometry
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, new XYZ(0, 0, 1), distance);

            FilteredElementCollector collector = new FilteredElementCollector(doc);

            // The solid filter narrows the collector to elements whose geometry meets the
            // extrusion.
            IList<Element> floorList = collector.WherePasses(new ElementIntersectsSolidFilter(solid)).ToList<Element>();
            foreach (Element e in floorList)
            {

                if (e is RoofBase | e is Floor | e is CeilingAndFloor)
                {

                    List<Solid> solids = SolidUtilities.GetSolids(e);
                    foreach (Solid s in solids)
                    {
                        bool isToolingOut = false;
                        // Only the part of each element solid that lies inside the extrusion is
                        // examined.
                        Solid intersectSolid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, s, BooleanOperationsType.Intersect);

                        List<Face> faceList = FaceUtils.GetFacesAll(intersectSolid);
                        foreach (Face f in faceList)
                        {
                            // A face whose boundary or intersections cannot be computed is skipped
                            // by the empty catch.
                            try
                            {
                                CurveArray curveArray = FaceUtils.GetCurveArray(doc, f);

                                List<XYZ> points = CurveArrayUtils.GetPointsAll(curveArray);
                                XYZ po = points[0];

                                // The boundary point farthest from the first one gives the longest
                                // chord from that point, and the chord's midpoint stands for the
                                // face.
                                var query =
                                    from XYZ item in points
                                    let r = item.DistanceTo(po)
                                    orderby r descending
                                    select new { dist = r, item };
                                XYZ po2 = query.FirstOrDefault().item;
                                Line line = LineUtils.NewLineBound(po, po2);


                                XYZ midpoint = CurveUtils.GetMiddlePointOfCurve(line);

                                if (f is PlanarFace)
                                {
                                    PlanarFace plane = f as PlanarFace;
                                    if (plane == null) continue;

                                    // Faces whose normal is within 0.01 radians of horizontal are
                                    // skipped, leaving only faces that point at least partly up or
                                    // down.
                                    if (Math.Abs(plane.Normal.AngleTo(XYZ.BasisZ) - (Math.PI / 2)) < 0.01) continue;
                                    Line unboundLine = LineUtils.NewLineUnbound(midpoint, plane.Normal);

                                    List<Face> faces = null;
                                    List<XYZ> results = IntersectionUtils.FindIntersectionsMethod(unboundLine, roomClosedShellSolid, ref faces, room.Document.Application);

                                    // Intersections are sorted by distance from the midpoint, so
                                    // the nearest one comes first.
                                    var queryOne =
                                        from XYZ item in results

                                        let r = item.DistanceTo(midpoint)

                                        orderby r ascending
                                        select new { dist = r, item };

                                    if (queryOne.Count() > 0)
                                    {

                                        if (queryOne.First().dist < 0.001) isToolingOut = true;

                                    }


                                }

                            }
                            catch { }
                        }

                    }
                }
            }

        }

    }//class
   
}
