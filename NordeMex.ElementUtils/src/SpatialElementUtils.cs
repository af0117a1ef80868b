/*
 * Helpers for Revit rooms and MEP spaces, written as static methods and several extension methods.
 * They cover point containment (an exact test, or one widened by probing small offsets), boundary
 * extraction into raw curve lists or CurveLoops, and closed-shell geometry turned into faces, a
 * solid or a height. They also look up the room or space at a point, with phase handling for
 * linked documents, and copy parameter values between two rooms or two spaces. Overloads taking a
 * SpatialElement dispatch on its runtime type to the Room or Space versions, which in turn call
 * the per-loop and shell helpers. Many methods catch exceptions, log them through DebugUtils and
 * return null, false, 0 or -1 instead, so callers must check results rather than expect
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.Geometry;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Static helpers, several of which are extension methods on Element or SpatialElement
    /// (GetRoom, SpatialElementHasBounds, GetUnboundedHeight, GetBoundaryCurveList), so they can be
    /// called directly on those objects.
    /// </summary>
    public static class SpatialElementUtils
    {
        #region Member Variables

        private static double _defaulHeight = 13.123359580052494;

        #endregion

        #region Custom Functions

        #region Space


        /// <summary>
        /// Checks if Point is inside the Space
        /// Test with different vectors with different / 1000 tolerance and return if one is true
        /// </summary>
        /// <param name="space"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        public static bool IsPointInSpaceWithTolerance(Space space, XYZ point, double tolerance = 0.001)
        {
            // Probes up to fourteen offset points in a fixed order and returns true at the first
            // one the space contains. The unshifted point itself is not tested here, so callers
            // such as IsPointInSpatialElement test it first. Each offset is a direction vector
            // times tolerance, and the diagonal vectors are not unit length: with the default
            // 0.001 the axis probes move 0.001, the planar diagonals about 0.0014 and the spatial
            // diagonals about 0.0017.
            bool isPonitInRoom = false;

            // Vertical probes come first, so a point lying exactly on a floor or ceiling plane is
            // moved off it before any horizontal probe runs.
            isPonitInRoom = space.IsPointInSpace(point + XYZ.BasisZ * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = space.IsPointInSpace(point + (XYZ.BasisZ.Negate())*tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            

            // Horizontal axis probes, for points lying on a wall face; the Y pair is tried before
            // the X pair.
            isPonitInRoom = space.IsPointInSpace(point + XYZ.BasisY * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = space.IsPointInSpace(point + (XYZ.BasisY.Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            

            isPonitInRoom = space.IsPointInSpace(point + XYZ.BasisX * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = space.IsPointInSpace(point + (XYZ.BasisX.Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            

            // Planar diagonal probes move along X and Y together, for points near a vertical edge
            // where a step along a single axis may stay on the boundary.
            isPonitInRoom = space.IsPointInSpace(point + new XYZ(1,1,0)*tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = space.IsPointInSpace(point + (new XYZ(1, 1, 0).Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            

            isPonitInRoom = space.IsPointInSpace(point + new XYZ(-1, 1, 0) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = space.IsPointInSpace(point + (new XYZ(-1,1,0).Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            

            // Spatial diagonal probes: the negation of (-1,-1,-1) is (1,1,1), so this pair and the
            // next one reach opposite corners of a small cube around the point, adding a Z
            // component to the horizontal diagonals.
            isPonitInRoom = space.IsPointInSpace(point + new XYZ(-1, -1, -1) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = space.IsPointInSpace(point + (new XYZ(-1, -1, -1).Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            

            isPonitInRoom = space.IsPointInSpace(point + new XYZ(-1, -1, 1) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = space.IsPointInSpace(point + (new XYZ(-1, -1, 1).Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            // Reached only after every probe has failed, so the value returned here is false.
            return isPonitInRoom;
        }


        /// <summary>
        ///  Get List of this Space Boundary Segments and convert to Curves
        /// </summary>
        /// <param name="room"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static List<Curve> GetBoundaryCurveList(Space room, SpatialElementBoundaryOptions options)
        {
            // Returns the curves only when the space has exactly one boundary loop. A space with
            // several loops gives null. A space with no boundary makes GetBoundaryCurveListList
            // return null, and Count then throws into the catch below, which also gives null.
            try
            {
                List<List<Curve>> boundaryCurveList = GetBoundaryCurveListList(room, options);

                if (boundaryCurveList.Count == 1)
                    return boundaryCurveList[0];
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers get the same null as for a
                // space with several loops.
                DebugUtils.WriteLine(" aaaa  " , ex);
            }

            return null;

        }


        /// <summary>
        ///  Get List of this Space Boundary Segments and convert to Curves
        /// </summary>
        /// <param name="room"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static List<List<Curve>> GetBoundaryCurveListList(Space room, SpatialElementBoundaryOptions options)
        {
            try
            {
                // Builds one curve list per boundary loop, keeping the segment order Revit
                // returns. The curves are not joined or validated and no CurveLoop is formed, so
                // the lists come back even where CurveLoop.Create would reject them.
                List<List<Curve>> boundaryCurveLoops = new List<List<Curve>>();

                // The options are passed straight to Revit, so they decide which boundary location
                // the returned curves follow.
                IList<IList<BoundarySegment>> boundarySegLoop = room.GetBoundarySegments(options);

                foreach (IList<BoundarySegment> boundarySegments in boundarySegLoop)
                {
                    List<Curve> curve = new List<Curve>();

                    foreach (var bndSeg in boundarySegments)
                    {
                        curve.Add(bndSeg.Curve);
                    }

                    boundaryCurveLoops.Add(curve);
                }

                // A space that yields no loops is returned as null rather than as an empty list,
                // so callers must test for null and not only for Count.
                if (boundaryCurveLoops.Count > 0)
                    return boundaryCurveLoops;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaa  ", ex);
            }

            return null;

        }

        /// <summary>
        /// Get Space closedShell
        /// </summary>
        /// <param name="space"></param>
        /// <returns></returns>
        public static GeometryElement GetClosedShell(Space space)
        {
            try
            {
                // Reading ClosedShell can throw; the exception is logged and turned into null, so
                // callers such as GetClosedShellFaces only need a null check.
                return space.ClosedShell;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  GetClosedShell(Space space)  ",  ex);
            }

            return null;
        }


        /// <summary>
        /// Takes the MEP spaces from the collector that
        /// FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ builds for e
        /// and returns the first one. When none is found, or anything throws, the space passed in
        /// is returned unchanged, so that argument acts as the fallback result.
        /// </summary>
        public static Space GetSpaceFormElementBBox(Element e, Space space)
        {
            try
            {
                IList<Element> boundSpaceElemetList = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(e).OfCategory(BuiltInCategory.OST_MEPSpaces).ToList();

                // When several spaces match, only the first in collector order is used; if it is
                // not a Space, the as-cast yields null.
                if (boundSpaceElemetList.Count != 0)
                    space = boundSpaceElemetList[0] as Space;
            }
            catch {}

            return space;

        }

        /// <summary>
        /// Copies parameter values from baseElement to the writable parameters of targetElement
        /// that have the same display name. Matching goes by Definition.Name rather than by id, so
        /// it depends on the parameter labels of the running language. The flags exclude the level
        /// or upper-limit parameters, and seperation changes how the room number is handled.
        /// </summary>
        public static void MatchSpaceRoomParameters(Space baseElement, Space targetElement, bool matchLevels = true, bool seperation = false, bool copyLimitOffset = true)
        {
            // Every parameter of the base space is visited; the target parameter is looked up
            // afresh for each one by name.
            ParameterSet baseElementDict = ParameterUtils.ParametersSet(baseElement);

            // Labels of the built-in parameters are read once before the loop so that each base
            // parameter can be compared with them by name.
            var lblLevName = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_LEVEL_NAME);
            var lblLevNum = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_LEVEL_ID);

            var lblUpperName = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_UPPER_LEVEL);
            var lblUpperOffset = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_UPPER_OFFSET);

            // The number parameter is never copied unchanged in either branch; only the seperation
            // branch writes it, and then with suffixes on both elements.
            var lblNameSet = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_NUMBER);

            if (baseElementDict != null && baseElementDict.Size > 0)
            {
                foreach (Parameter param in baseElementDict)
                {
                    // The level and upper-limit checks lower-case both names before comparing,
                    // while the number checks below use an exact, case-sensitive Equals.
                    if (matchLevels == false && (param.Definition.Name.ToLower().Equals(lblLevName.ToLower()) || param.Definition.Name.ToLower().Equals(lblLevNum.ToLower())))
                    {
                        continue;
                    }

                    if (copyLimitOffset == false && (param.Definition.Name.ToLower().Equals(lblUpperName.ToLower()) || param.Definition.Name.ToLower().Equals(lblUpperOffset.ToLower())))
                    {
                        continue;
                    }

                    // The upper level name is skipped whenever the target has no upper limit, even
                    // with copyLimitOffset true. The upper offset parameter is not part of this
                    // check and can still be copied.
                    if(targetElement.UpperLimit == null && (param.Definition.Name.ToLower().Equals(lblUpperName.ToLower())))
                    {
                        continue;
                    }

                    // Both branches copy every parameter except the number in the same way; they
                    // differ only in what happens to the number parameter.
                    if (seperation == false)
                    {
                        if (!param.Definition.Name.Equals(lblNameSet))
                        {
                            Parameter targetElementParam = targetElement.get_Parameter(param.Definition.Name);

                            if (targetElementParam != null && !targetElementParam.IsReadOnly)
                            {
                                // Writes the base value into the target parameter; any exception
                                // that escapes ParameterUtils.SetParameterValue is not caught here
                                // and ends the whole loop.
                                ParameterUtils.SetParameterValue(param, targetElementParam);
                            }
                        }

                    }
                    else
                    {
                        if (!param.Definition.Name.Equals(lblNameSet))
                        {
                            Parameter targetElementParam = targetElement.get_Parameter(param.Definition.Name);

                            if (targetElementParam != null && !targetElementParam.IsReadOnly)
                            {
                                ParameterUtils.SetParameterValue(param, targetElementParam);
                            }
                        }
                        else
                        {
                            try
                            {
                                // Example: base number "101" becomes "101a" on the base and "101b"
                                // on the target. A number with no string value gives null, and the
                                // results are just "a" and "b". The base element is modified too,
                                // so the caller must hold an open transaction.
                                String pValue = param.AsString();

                                String newParamValueA = pValue + "a";
                                ParameterUtils.SetParameterValue(param, newParamValueA);

                                // The target number is looked up by the same name. If it is
                                // missing or read-only, only the base receives its suffix, and the
                                // two numbers then differ in the base alone.
                                Parameter targetElementParamNew = targetElement.get_Parameter(param.Definition.Name);
                                if (targetElementParamNew != null && !targetElementParamNew.IsReadOnly)
                                {
                                    String newParamValueB = pValue + "b";
                                    ParameterUtils.SetParameterValue(targetElementParamNew, newParamValueB);                                   
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convert List of Elements to Space(s)
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static List<Space> ConvertToSpaces(List<Element> elements)
        {
            // Keeps the elements that are Space objects, in input order, and drops nulls and every
            // other type. A null list throws inside the outer try and comes back as an empty list.
            List<Space> spaces = new List<Space>();

            try
            {
                foreach(Element e in elements)
                {
                    try
                    {
                        // `is Space` is already false for null, so this condition reduces to the
                        // type test.
                        if(e != null && e is Space)
                            spaces.Add(e as Space);
                    }
                    catch{}
                }

            }
            catch{}

            return spaces;
        }

        /// <summary>
        /// Picks the phase for the lookup. A host document uses activeDocPhase directly, and a
        /// linked document uses a phase of the same name found in doc. When no phase is found,
        /// Revit's phase-less GetSpaceAtPoint is used instead.
        /// </summary>
        public static Space GetSpaceAtPointWithPhasePriority(XYZ checkPoint, Document doc, Phase activeDocPhase, bool docLinked)
        {
            Space space = null;

            try
            {
                Phase phase = null;

                if (activeDocPhase != null && docLinked == false)
                {
                    phase = activeDocPhase;
                }
                else if (activeDocPhase != null)
                {
                    // Phase objects belong to a single document, so a linked document needs its
                    // own phase matched by name. If that lookup gives null, the phase-less query
                    // below runs.
                    if (docLinked)
                    {
                        phase = PhaseUtils.GetPhaseByNameFromDoc(activeDocPhase.Name, doc);
                    }
                }

                if (phase != null)
                {
                    space = doc.GetSpaceAtPoint(checkPoint, phase);
                }
                else
                {
                    space = doc.GetSpaceAtPoint(checkPoint);
                }


            }
            catch
            {
                // Any failure in the phase path falls back to the phase-less query. An exception
                // thrown by this call is not caught and reaches the caller.
                space = doc.GetSpaceAtPoint(checkPoint);
            }

            return space;
        }

        /// <summary>
        /// Create Space using  Rooms Phase
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="level"></param>
        /// <param name="insertionPoint"></param>
        /// <param name="room"></param>
        /// <returns></returns>
        public static Space CreateSpaceByRoomPhase(Document doc, Level level, UV insertionPoint, Room room)
        {
            // Creates a space at insertionPoint on level, in the room's phase when one can be
            // found. A room from a linked document has its phase replaced by the same-named phase
            // of doc, because the new space is created in doc. A null room or a missing phase
            // falls back to NewSpace without a phase, and any failure returns null. The call
            // modifies doc, so it needs an open transaction.
            try
            {
                Phase phase = null;

                if (room != null)
                {
                    phase = PhaseUtils.GetPhase(room);

                    // DocumentUtils.IsElementLinked decides whether the room's phase belongs to
                    // another document; only in that case is it swapped for doc's phase of the
                    // same name.
                    if(DocumentUtils.IsElementLinked(room, doc))
                    {
                        if(phase != null)
                            phase = PhaseUtils.GetPhaseByNameFromDoc(phase.Name,doc);
                    }
                }

                if (phase != null)
                {
                    return doc.Create.NewSpace(level, phase, insertionPoint);
                }
                else
                {
                    return doc.Create.NewSpace(level, insertionPoint);
                }
            }
            catch { }

            return null;

        }

        #endregion // Space

        #region Room

        /// <summary>
        /// Checks if Point is inside the Room
        /// Test with different vectors with different / 1000 tolerance and return if one is true
        /// </summary>
        /// <param name="room"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        public static bool IsPointInRoomWithTolerance(Room room, XYZ point, double tolerance = 0.001)
        {

            // Runs the same fourteen probes, in the same order, as IsPointInSpaceWithTolerance,
            // using Room.IsPointInRoom. The unshifted point is not tested, and the first probe
            // inside the room returns true.
            bool isPonitInRoom = false;

            isPonitInRoom = room.IsPointInRoom(point + XYZ.BasisZ * tolerance);
            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (XYZ.BasisZ.Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + XYZ.BasisY * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (XYZ.BasisY.Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + XYZ.BasisX * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (XYZ.BasisX.Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + new XYZ(1, 1, 0) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (new XYZ(1, 1, 0).Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (new XYZ(-1, 1, 0)) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (new XYZ(-1, 1, 0).Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            // The spatial diagonal pairs add a Z component, so they reach points near the edge
            // where a floor or ceiling meets a wall.
            isPonitInRoom = room.IsPointInRoom(point + (new XYZ(-1, -1, -1)) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (new XYZ(-1, -1, -1).Negate()) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            isPonitInRoom = room.IsPointInRoom(point + (new XYZ(-1, -1, 1)) * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            // Negate binds before the multiplication, so this scales (1,1,-1) by tolerance, the
            // same offset the parenthesised forms above would give.
            isPonitInRoom = room.IsPointInRoom(point + new XYZ(-1, -1, 1).Negate() * tolerance);

            if (isPonitInRoom)
                return isPonitInRoom;

            return isPonitInRoom;
        }

        /// <summary>
        /// Get Room from Element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Room GetRoom(this Element element)
        {
            // Extension shortcut that includes the group search; the two-argument overload
            // describes the lookup order.
            return GetRoom(element, true);

        }

        /// <summary>
        /// Get Room from Element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Room GetRoom(this Element element, bool checkGroup)
        {
            // Tries sources in order and returns the first room found. The order is the
            // HOST_ROOM_ID parameter, then a family instance's room properties, then the element
            // itself if it is a room. Next comes the room at an area's location point, and last
            // the rooms of group members that are ElementType objects.
            Room room = null;

            Parameter roomParameter = element.get_Parameter(BuiltInParameter.HOST_ROOM_ID);

            if (roomParameter != null)
            {
                // An id of -1 is the invalid element id, meaning no host room is recorded, so the
                // search goes on to the other sources.
                if (roomParameter.AsElementId().IntegerValue != -1)
                {
                    Element loadedElementById = CollectorUtils.GetElement(element.Document, roomParameter.AsElementId());

                    // A null result from GetElement casts to null and is returned, which ends the
                    // search with no room even though other sources were not tried.
                    room = (Room)loadedElementById;

                    return room;
                }
            }

            // The element's phase selects the phase-aware room properties below; without a phase,
            // the phase-less properties, which refer to the last project phase, are read instead.
            Phase phase = PhaseUtils.GetPhase(element);

            if (element is FamilyInstance)
            {
                FamilyInstance famInst = (FamilyInstance)element;

                try
                {
                    if(phase != null)
                    {
                        // A door resolves first to its from-room in the phase. Only when there is
                        // none does it go on to the containing room.
                        if(famInst.Category != null && famInst.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            room = famInst.get_FromRoom(phase);

                            if (room != null)
                            {
                                return room;
                            }
                        }
                    }


                    // For other instances, and for doors without a from-room, the room that
                    // contains the instance is tried next.
                    if (phase != null)
                    {
                        room = famInst.get_Room(phase);                        
                    }
                    else
                    {
                        room = famInst.Room;
                    }
                    

                    if (room != null)
                        return room;

                    else
                    {
                        // Windows without a containing room: with a phase, the to-room is
                        // preferred over the from-room. After that the phase-less ToRoom and then
                        // FromRoom overwrite any earlier value when they are non-null, so for a
                        // window with both sides set the phase-less FromRoom is the result. A null
                        // Category throws into the catch, and the search falls through to the
                        // later sources.
                        if (famInst.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            if(phase != null)
                            {
                                if (famInst.get_ToRoom(phase) != null)
                                {
                                    room = famInst.get_ToRoom(phase);
                                }
                                else if (famInst.get_FromRoom(phase) != null)
                                {
                                    room = famInst.get_FromRoom(phase);
                                }
                            }

                            if (famInst.ToRoom != null)
                            {
                                room = famInst.ToRoom;
                            }
                            if (famInst.FromRoom != null)
                            {
                                room = famInst.FromRoom;
                            }

                        }
                        else
                        {
                            // Other instances take the from-room before the to-room, reading the
                            // phased properties when a phase exists and the phase-less ones
                            // otherwise.
                            if(phase != null)
                            {
                                if (famInst.get_FromRoom(phase) != null)
                                {
                                    room = famInst.get_FromRoom(phase);
                                }
                                else if (famInst.get_ToRoom(phase) != null)
                                {
                                    room = famInst.get_ToRoom(phase);
                                }
                            }
                            else if (famInst.FromRoom != null)
                            {
                                room = famInst.FromRoom;
                            }
                            else if (famInst.ToRoom != null)
                            {
                                room = famInst.ToRoom;
                            }
                        }

                    }

                    // Returned even when null, so a family instance only reaches the area and
                    // group checks below when something above threw.
                    return room;

  
                }
                catch (Exception) { }                
            }

            if (element is Room)
            {
                return (Room)element;
            }

            if (element is Area)
            {
                // An area is mapped to the room at its location point, in the element's phase when
                // known. A point outside every room gives null, which is returned directly without
                // the group check.
                if (element.Location is LocationPoint)
                {
                    if(phase != null)
                    {
                        return element.Document.GetRoomAtPoint(((LocationPoint)element.Location).Point, phase);
                    }
                    else
                    {
                        return element.Document.GetRoomAtPoint(((LocationPoint)element.Location).Point);
                    }


                }
            }


            if (room != null)
                return room;

            // The group fallback runs only when checkGroup is true. The recursive calls pass
            // false, so they never search groups again.
            Group group = GroupUtils.GetGroup(element);

            if (checkGroup && room == null && group != null)
            {
                List<Element> elements = GroupUtils.GetGroupElements(group);

                if (elements != null && elements.Count > 0)
                {
                    // Only group members that are ElementType instances are searched for a room.
                    IEnumerable<Element> elementTypes = from el in elements.Cast<Element>() where el is ElementType select el;

                    if (elementTypes.Count() > 0)
                    {
                        // The rooms found are de-duplicated with ElementComparer<Room>.
                        // SingleOrDefault then returns the one room when exactly one remains and
                        // null when none remain. With several distinct rooms it throws, and
                        // nothing in this method catches that.
                        IEnumerable<Room> rooms = (from el in elementTypes select GetRoom(el, false)).Where(
                        groupRoom => (groupRoom != null)).Distinct(ElementComparer<Room>.Instance);

                        room = rooms.SingleOrDefault();
                    }

                }
            }

            return room;

        }


        /// <summary>
        /// Get Room closedShell
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static GeometryElement GetClosedShell(Room room)
        {
            // Same as the space overload: a throwing ClosedShell read is logged and becomes null.
            try
            {
                return room.ClosedShell;

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  GGetClosedShell(Room room)  ", ex);
            }

            return null;
        }


        /// <summary>
        /// Get the CurveLoop from Room
        /// </summary>
        /// <returns></returns>
        public static CurveLoop GetBoundaryCurveLoop(Room room)
        {
            // Returns the loop only when the room has exactly one boundary loop. A room with an
            // inner loop gives null. A room with no boundary makes GetBoundaryCurveLoops return
            // null, and Count throws into the catch, which also gives null.
            try
            {
                List<CurveLoop> boundaryCurveLoops = GetBoundaryCurveLoops(room);

                if (boundaryCurveLoops.Count == 1)
                        return boundaryCurveLoops[0];
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetBoundaryCurveLoop(Room room)  " , ex);
            }

            return null;

        }

        /// <summary>
        ///  Get the Curves from Room
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static List<CurveLoop> GetBoundaryCurveLoops(Room room)
        {
            // A default SpatialElementBoundaryOptions is used, so the loops follow Revit's default
            // boundary location.
            SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();

            return GetBoundaryCurveLoops(room, options);   
        }


        /// <summary>
        /// Builds a CurveLoop from each boundary loop. CurveLoop.Create needs contiguous curves; if
        /// any loop is rejected, the exception is logged and the whole result becomes null, not
        /// just that one loop.
        /// </summary>
        public static List<CurveLoop> GetBoundaryCurveLoops(Room room, SpatialElementBoundaryOptions options)
        {
            try
            {
                List<CurveLoop> boundaryCurveLoops = new List<CurveLoop>();

                IList<IList<BoundarySegment>> boundarySegLoop = room.GetBoundarySegments(options);

                foreach (IList<BoundarySegment> boundarySegments in boundarySegLoop)
                {
                    List<Curve> curve = new List<Curve>();

                    foreach (var bndSeg in boundarySegments)
                    {
                        curve.Add(bndSeg.Curve);
                    }

                    boundaryCurveLoops.Add(CurveLoop.Create(curve));
                }

                // No loops gives null rather than an empty list.
                if (boundaryCurveLoops.Count > 0)
                    return boundaryCurveLoops;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetBoundaryCurveLoops(this Room room)  ", ex);
            }

            return null;
        }

        /// <summary>
        ///  Get List of this Room Boundary Segments and convert to Curves
        /// </summary>
        /// <param name="room"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static List<Curve> GetBoundaryCurveList(Room room, SpatialElementBoundaryOptions options)
        {
            // Same single-loop rule as the space overload: one loop gives its curves, while
            // several loops, no boundary or a failure give null.
            try
            {
                List<List<Curve>> boundaryCurveList = GetBoundaryCurveListList(room, options);

                if (boundaryCurveList.Count == 1)
                    return boundaryCurveList[0];
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;

        }


        /// <summary>
        /// Room version of the raw per-loop extraction: curves in Revit's segment order without
        /// CurveLoop validation, and null when there are no loops or a failure occurs.
        /// </summary>
        public static List<List<Curve>> GetBoundaryCurveListList(Room room, SpatialElementBoundaryOptions options)
        {
            try
            {
                List<List<Curve>> boundaryCurveLoops = new List<List<Curve>>();

                IList<IList<BoundarySegment>> boundarySegLoop = room.GetBoundarySegments(options);

                foreach (IList<BoundarySegment> boundarySegments in boundarySegLoop)
                {
                    List<Curve> curve = new List<Curve>();

                    foreach (var bndSeg in boundarySegments)
                    {
                        curve.Add(bndSeg.Curve);
                    }

                    boundaryCurveLoops.Add(curve);
                }

                if (boundaryCurveLoops.Count > 0)
                    return boundaryCurveLoops;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaa  ", ex);
            }

            return null;

        }


        /// <summary>
        /// Get the Closed Shell from Room
        /// </summary>
        /// <returns></returns>
        public static Solid GetClosedShellSolid(Room room)
        {
            // Returns a solid only when the closed shell holds exactly one geometry object and
            // that object is a Solid. Zero or several objects, a non-solid object, or a throwing
            // read all give null. Count() enumerates the shell once, and the foreach enumerates it
            // again.
            try
            {
                if (room.ClosedShell.Count() == 1)
                {
                    foreach (GeometryObject geomObj in room.ClosedShell)
                    {

                        Solid closedsolid = geomObj as Solid;
                        if (closedsolid != (Solid)null)
                            return closedsolid;
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetClosedShellSolid(Room room)  ",  ex);
            }

            return null;

        }

        public static double CalculateRoomHeigth(Room oRoom)
        {
            double returnVal = -1;

            if (oRoom != null)
            {
                // LevelUtils.Level supplies the base level whose elevation is subtracted in the
                // formula below.
                Level oLevel = LevelUtils.Level(oRoom);

                // Height is the upper level elevation plus the limit offset, minus the base level
                // elevation, minus the base offset. Example: upper 12, limit offset 1, base level
                // 0, base offset 0.5 gives 12.5. UpperLimit or the level being null throws here. A
                // null room returns -1.
                returnVal = oRoom.UpperLimit.Elevation + oRoom.LimitOffset - oLevel.Elevation - oRoom.BaseOffset;
            }

            return returnVal;

        }

        /// <summary>
        /// Assign all parameters between two Rooms
        /// </summary>
        /// <param name="baseElement"></param>
        /// <param name="targetElement"></param>
        /// <param name="matchLevels"></param>
        /// <param name="seperation"></param>
        /// <param name="copyLimitOffset"></param>
        public static void MatchSpaceRoomParameters(Room baseElement, Room targetElement, bool matchLevels = true, bool seperation = false, bool copyLimitOffset = true)
        {
            // Room twin of the space overload, with the same skip rules, the same name-based
            // matching and the same number-suffix behaviour when seperation is true.
            Autodesk.Revit.DB.ParameterSet baseElementDict = ParameterUtils.ParametersSet(baseElement);

            var lblLevName = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_LEVEL_NAME);
            var lblLevNum = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_LEVEL_ID);

            var lblUpperName = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_UPPER_LEVEL);
            var lblUpperOffset = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_UPPER_OFFSET);

            var lblNameSet = LabelUtils.GetLabelFor(BuiltInParameter.ROOM_NUMBER);

            if (baseElementDict != null && baseElementDict.Size > 0)
            {
                foreach (Parameter param in baseElementDict)
                {
                    if (matchLevels == false && (param.Definition.Name.ToLower().Equals(lblLevName.ToLower()) || param.Definition.Name.ToLower().Equals(lblLevNum.ToLower())))
                    {
                        continue;
                    }

                    if (copyLimitOffset == false && (param.Definition.Name.ToLower().Equals(lblUpperName.ToLower()) || param.Definition.Name.ToLower().Equals(lblUpperOffset.ToLower())))
                    {
                        continue;
                    }

                    // A target room without an upper limit keeps none: the upper level name is
                    // skipped here regardless of copyLimitOffset.
                    if (targetElement.UpperLimit == null && (param.Definition.Name.ToLower().Equals(lblUpperName.ToLower())))
                    {
                        continue;
                    }

                    if (seperation == false)
                    {
                        if (!param.Definition.Name.Equals(lblNameSet))
                        {
                            Parameter targetElementParam = targetElement.get_Parameter(param.Definition.Name);

                            if (targetElementParam != null && !targetElementParam.IsReadOnly)
                            {
                                ParameterUtils.SetParameterValue(param, targetElementParam);
                            }
                        }

                    }
                    else
                    {
                        if (!param.Definition.Name.Equals(lblNameSet))
                        {
                            Parameter targetElementParam = targetElement.get_Parameter(param.Definition.Name);

                            if (targetElementParam != null && !targetElementParam.IsReadOnly)
                            {
                                ParameterUtils.SetParameterValue(param, targetElementParam);
                            }
                        }
                        else
                        {
                            try
                            {
                                // Example: "B12" becomes "B12a" on the base and "B12b" on the
                                // target. Both rooms are modified, so an open transaction is
                                // required.
                                String pValue = param.AsString();

                                String newParamValueA = pValue + "a";
                                ParameterUtils.SetParameterValue(param, newParamValueA);

                                Parameter targetElementParamNew = targetElement.get_Parameter(param.Definition.Name);
                                if (targetElementParamNew != null && !targetElementParamNew.IsReadOnly)
                                {
                                    String newParamValueB = pValue + "b";
                                    ParameterUtils.SetParameterValue(targetElementParamNew, newParamValueB);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Room counterpart of GetSpaceAtPointWithPhasePriority, with the same phase choice and the
        /// same fallbacks.
        /// </summary>
        public static Room GetRoomAtPointWithPhasePriority(XYZ checkPoint, Document doc, Phase activeDocPhase, bool docLinked)
        {
            Room room = null;

            try
            {
                Phase phase = null;

                // Net effect of these branches: the host document uses activeDocPhase, a linked
                // document uses its own phase of the same name, and a null activeDocPhase leads to
                // the phase-less query.
                if(activeDocPhase != null && docLinked == false)
                {
                    phase = activeDocPhase;
                }
                else if(activeDocPhase != null)
                {
                    if (docLinked)
                    {
                        phase = PhaseUtils.GetPhaseByNameFromDoc(activeDocPhase.Name, doc);
                    }
                }

                if(phase !=null)
                {
                    room = doc.GetRoomAtPoint(checkPoint, phase);
                }
                else
                {
                    room = doc.GetRoomAtPoint(checkPoint);
                }


            }
            catch
            {
                // The fallback query is outside any try, so an exception thrown by it reaches the
                // caller.
                room = doc.GetRoomAtPoint(checkPoint);
            }

            return room;
        }

        #endregion // Room

        #region Spatial Element

        /// <summary>
        /// Exact containment test with no tolerance. Anything other than a room or a space,
        /// including null, gives false, and an exception from the test is logged and also gives
        /// false.
        /// </summary>
        public static bool IsPointInSpatialElement(SpatialElement spatialElement, XYZ point)
        {
            try
            {
                Room room = spatialElement as Room;
                if (room != null)
                {
                    return room.IsPointInRoom(point);
                }

                Space space = spatialElement as Space;
                if (space != null)
                {
                    return space.IsPointInSpace(point);
                }
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  " , ex);
            }

            return false;
        }

        /// <summary>
        /// With useTolerance, the exact point is tested first and then the fourteen offset probes
        /// at 0.005, five times the default offset of the WithTolerance helpers. Spaces are checked
        /// before rooms here, and no exception is caught.
        /// </summary>
        public static bool IsPointInSpatialElement(SpatialElement spatialElement, XYZ point, bool useTolerance)
        {
            if (spatialElement != null)
            {
                Space space = spatialElement as Space;
                if (space != null)
                {
                    if (!useTolerance)
                        return space.IsPointInSpace(point);

                    if (space.IsPointInSpace(point))
                        return true;

                    // Example: a point lying exactly on a wall face fails the exact test, but the
                    // probe 0.005 along the axis that points into the space is inside, so true is
                    // returned.
                    return SpatialElementUtils.IsPointInSpaceWithTolerance(space, point, 0.005);
                }

                Room room = spatialElement as Room;
                if (room != null)
                {
                    if (!useTolerance)
                        return room.IsPointInRoom(point);

                    if (room.IsPointInRoom(point))
                        return true;

                    return SpatialElementUtils.IsPointInRoomWithTolerance(room, point, 0.005);
                }
            }
            return false;
        }

        /// <summary>
        /// True when Revit returns at least one boundary loop under default options. An element
        /// without a calculated boundary returns an empty list and gives false. Exceptions from
        /// GetBoundarySegments are not caught.
        /// </summary>
        public static bool SpatialElementHasBounds(this SpatialElement spatialElement)
        {
            if (spatialElement != null)
            {
                SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();

                IList<IList<BoundarySegment>> boundarySegs = spatialElement.GetBoundarySegments(options);

                if (boundarySegs != null &&  boundarySegs.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        ///  Find Intersections Method4
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <param name="oFaces"></param>
        public static List<XYZ> FindIntersectionsMethod4SpatialElement(Curve oCurve, SpatialElement oElement, ref List<Autodesk.Revit.DB.Face> oFaces)
        {
            // Intersects the curve with every face of the element's closed shell and returns every
            // hit point, in face order. The points are not de-duplicated, so a curve passing
            // through a shared edge can report the same point once per face. A face whose
            // intersection throws is skipped, and an element with no shell gives an empty list.
            try
            {
                // oFaces is replaced before any work is done, so the caller's list is discarded
                // and only the new list is filled.
                oFaces = new List<Autodesk.Revit.DB.Face>();

                List<XYZ> intersectionPoints = new List<XYZ>();

                List<Autodesk.Revit.DB.Face> shellFaces = GetClosedShellFaces(oElement);

                foreach (Autodesk.Revit.DB.Face oFace in shellFaces)
                {
                    try
                    {

                        IntersectionResultArray results = null;

                        var setComparison = oFace.Intersect(oCurve, out results);

                        // Overlap results, meaning the curve meets the face at points, and Subset
                        // results are collected. A face is added once per intersection, so oFaces stays
                        // index-aligned with the returned points.
                        if (setComparison == SetComparisonResult.Overlap || setComparison == SetComparisonResult.Subset)
                        {
                            foreach (var oResult in results)
                            {
                                try
                                {
                                    if (oResult is IntersectionResult)
                                    {
                                        var intersectionResult = ((IntersectionResult)oResult);

                                        // Results without a point are skipped, so only real hits
                                        // enter the two lists.
                                        if (intersectionResult.XYZPoint != null)
                                        {
                                            XYZ intresection = intersectionResult.XYZPoint;

                                            intersectionPoints.Add(intresection);

                                            oFaces.Add(oFace);
                                        }
                                    }
                                }
                                catch {}
                            }
                        }
                    }
                    catch{}

                }

                return intersectionPoints;

            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  " , ex);
            }

            return null;
        }


        /// <summary>
        /// Get the faces of a room or space
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Face> GetClosedShellFaces(SpatialElement spatialElement)
        {

            // Collects faces from the closed shell of a room or space. Face objects are added
            // directly, and each Solid contributes all of its faces through
            // SolidUtilities.GetSolidFaces; other geometry is ignored. Failures are logged and
            // whatever was gathered is returned, so the result is never null.
            List<Autodesk.Revit.DB.Face> closedShellFaces = new List<Autodesk.Revit.DB.Face>();

            try
            {
                GeometryElement geomElement = null;

                // Only Space and Room are handled; any other SpatialElement, or null, leaves
                // geomElement null and yields an empty list.
                if (spatialElement is Space)
                {
                    geomElement = SpatialElementUtils.GetClosedShell(spatialElement as Space);
                }

                else if (spatialElement is Room)
                {
                    geomElement = SpatialElementUtils.GetClosedShell(spatialElement as Room);

                }

                if (geomElement != (GeometryElement)null)
                {
                    foreach (GeometryObject geomObj in geomElement)
                    {
                        if (geomObj != (GeometryObject)null && geomObj is Autodesk.Revit.DB.Face)
                        {
                            closedShellFaces.Add(geomObj as Autodesk.Revit.DB.Face);
                        }
                        else if (geomObj != (GeometryObject)null && geomObj is Solid)
                        {
                            closedShellFaces.AddRange(SolidUtilities.GetSolidFaces(geomObj as Solid));
                        }
                    }
                }


            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetClosedShellSolid(SpatialElement spatialElement)  " , ex);
            }

            return closedShellFaces;

        }

        /// <summary>
        /// Finds which way along vector leads into spatialElement from point. It probes point +
        /// vector and then point − vector, and returns the direction of the first probe whose
        /// element at that point, as CollectorUtils reports it with roomFirst false, has the same
        /// UniqueId. The probe distance equals the vector's length, so a unit vector probes one
        /// foot away in internal units. No match on either side gives null.
        /// </summary>
        public static XYZ GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)
        {
            try
            {
                XYZ checkPoint = point + vector * 1;

                SpatialElement spatialElementTemp = CollectorUtils.GetSpatialElementAtPoint(spatialElement.Document, checkPoint, false);

                // Elements are compared by UniqueId, so a different object that stands for the
                // same element still matches.
                if (spatialElementTemp != null && spatialElementTemp.UniqueId == spatialElement.UniqueId)
                {
                    return vector;
                }

                checkPoint = point + vector * (-1);

                spatialElementTemp = CollectorUtils.GetSpatialElementAtPoint(spatialElement.Document, checkPoint, false);

                if (spatialElementTemp != null && spatialElementTemp.UniqueId == spatialElement.UniqueId)
                {
                    return vector * (-1);
                }

            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)  " , ex);
            }
            return null;
        }

        /// <summary>
        /// Get Spatial Element for Given Location
        /// </summary>
        /// <param name="document"></param>
        /// <param name="point"></param>
        /// <param name="roomFirst"></param>
        /// <returns></returns>
        public static SpatialElement GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst, double distanceUp = 2.0)
        {
            // Takes the elements CollectorUtils finds at point (using distanceUp) and accepts at
            // most two. A room or a space only counts when exactly one of that type was found, so
            // two rooms and no space give null.
            try
            {
                List<SpatialElement> spatialElements = CollectorUtils.GetSpatialElementsAtPoint(document, point, distanceUp);

                Room resultRoom = null;
                Space resultSpace = null;

                if (spatialElements.Count == 0)
                {
                    return null;
                }
                else if (spatialElements.Count > 2)
                {
                    // More than two hits give null without their types being looked at.
                    return null;
                }
                else
                {
                    // Map SpatialElements to Rooms/Spaces
                    List<Space> spaces = (from item in spatialElements
                                          select new { item, room = item as Space }
                               into a
                                          where a.room != null
                                          select a.room).ToList();

                    // Example: one space and one room found sets both resultSpace and resultRoom,
                    // and roomFirst then decides which one is returned.
                    if (spaces.Count == 1)
                    {
                        resultSpace = spaces.FirstOrDefault();
                    }

                    List<Room> rooms = (from item in spatialElements
                                        select new { item, room = item as Room }
                               into a
                                        where a.room != null
                                        select a.room).ToList();

                    if (rooms.Count == 1)
                    {
                        resultRoom = rooms.FirstOrDefault();
                    }

                    // When roomFirst is true a found room is returned first. Otherwise a found
                    // space is preferred, then a found room.
                    if (roomFirst && resultRoom != null)
                    {
                        return resultRoom;
                    }

                    if (resultSpace != null)
                    {
                        return resultSpace;
                    }

                    if (resultRoom != null)
                    {
                        return resultRoom;
                    }
                }




            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst, double distanceUp = 2.0)  " , ex);
            }

            return null;
        }

        /// <summary>
        /// Queries Revit in the given phase for both a room and a space at checkPoint. With
        /// roomFirst a room wins; otherwise a space wins and a room is the fallback. Both queries
        /// run before the choice is made, and a failure in either is logged and gives null.
        /// </summary>
        public static SpatialElement GetSpatialElementAtPoint(Document doc, Phase phase, XYZ checkPoint, bool roomFirst)
        {
            try
            {

                Room tmpRoom = doc.GetRoomAtPoint(checkPoint, phase);
                Space tmpSpace = doc.GetSpaceAtPoint(checkPoint, phase);

                if (tmpRoom != null)
                {
                    if(roomFirst)
                        return tmpRoom;
                }

                if (tmpSpace != null)
                {
                    return tmpSpace;
                }

                if (tmpRoom != null)
                {
                    return tmpRoom;
                }

            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetSpatialElementAtPoint(Document doc, Phase phase, XYZ checkPoint, bool roomFirst)  " , ex);
            }

            return null;
        }

        /// <summary>
        /// Extract Existing Spaces From Host Document and linked Documents
        /// </summary>
        /// <param name="document"></param>
        public static List<Element> ExtractExistingSpaces(Document document, List<Element> spaces)
        {
            // Gathers MEP space elements from every document that DocumentUtils.GetAllDocuments
            // returns for document. The spaces argument is overwritten with a new local list, so
            // the caller's list is neither read nor filled and only the return value holds the
            // result. Any failure discards everything gathered and returns null.
            try
            {
                spaces = new List<Element>();

                List<Document> documents = DocumentUtils.GetAllDocuments(document);

                foreach (Document doc in documents)
                {
                    if (doc != null)
                    {
                        // A new collector is built per document, because each collector is tied to
                        // the document it was created for.
                        FilteredElementCollector col = new FilteredElementCollector(doc);

                        List<Element> ductTerminals = col.OfCategory(BuiltInCategory.OST_MEPSpaces).ToList();

                        if (ductTerminals != null && ductTerminals.Count > 0)
                        {
                            foreach (Element ductTerminal in ductTerminals)
                            {
                                // Only elements of the space category that are actual Space
                                // objects are kept.
                                if (ductTerminal != null && ductTerminal.Category != null && ductTerminal.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MEPSpaces)
                                {
                                    Space room = ductTerminal as Space;

                                    if (room != null)
                                    {
                                        spaces.Add(ductTerminal);
                                    }
                                }

                            }
                        }
                    }

                }


                return spaces;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Reads the ROOM_HEIGHT built-in parameter as a double through ParameterUtils. A failure
        /// is logged and returns 0, so a result of 0 can mean either a real zero or an error.
        /// </summary>
        public static double GetUnboundedHeight(this SpatialElement spatialElement)
        {
            try
            {
                return ParameterUtils.GetParameterValueAsDoubleNotNullable(spatialElement, BuiltInParameter.ROOM_HEIGHT);
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetUnboundedHeight(SpatialElement spatialElement)  " , ex);
            }

            return 0;

        }

        /// <summary>
        /// Measures the vertical extent of the closed shell. It gathers every edge of every solid
        /// in the shell, converts them to curves and returns the highest endpoint Z minus the
        /// lowest. Example: edges spanning Z 0.5 to 10.5 give 10. With no solids the curve list is
        /// empty, Min throws, and -1 is returned.
        /// </summary>
        public static double GetBoundedSpatialElementHeight(SpatialElement spatialElement)
        {
            try
            {
                List<Edge> closedShellEdges = new List<Edge>();

                GeometryElement geomElement = GetClosedShell(spatialElement);

                if (geomElement != (GeometryElement)null)
                {
                    foreach (GeometryObject geomObj in geomElement)
                    {
                        if (geomObj is Solid)
                        {
                            closedShellEdges.AddRange(SolidUtilities.GetSolidEdges(geomObj as Solid));
                        }
                    }
                }

                List<Curve> curves = EdgesToCurves(closedShellEdges);

                // Only curve endpoints are sampled, so an arc that rises above or dips below its
                // endpoints does not change the result.
                double Z1 = curves.Min(x => CurveUtils.GetEndPoint(x, 0).Z);
                double Z2 = curves.Min(x => CurveUtils.GetEndPoint(x, 1).Z);

                double Z3 = curves.Max(x => CurveUtils.GetEndPoint(x, 0).Z);
                double Z4 = curves.Max(x => CurveUtils.GetEndPoint(x, 1).Z);

                // Start and end values are combined, so the lowest and highest endpoints are found
                // whichever way each curve runs.
                double baseOffsetZ = new List<double>() { Z1 , Z2}.Min();
                double topZ = new List<double>() { Z3 , Z4}.Max();

                return topZ - baseOffsetZ;
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetClosedShellSolid(SpatialElement spatialElement)  " , ex);
            }

            return -1;

        }

        /// <summary>
        /// Converts each non-null edge with Edge.AsCurve. An edge that fails is skipped, so the
        /// result can be shorter than the input and its positions may not match the input's. A null
        /// list is logged and gives an empty list.
        /// </summary>
        public static List<Curve> EdgesToCurves(List<Edge> edges)
        {
            List<Curve> curves = new List<Curve>();
            
            try
            {
                foreach (Edge edge in edges)
                {
                    if(edge != (GeometryObject)null)
                    {
                        try
                        {
                            curves.Add(edge.AsCurve());
                        }
                        catch { }
                    }
                }
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" EdgesToCurves(List<Edge> closedShellEdges)  " , ex);
            }

            return curves;
        }

        /// <summary>
        ///  Get ClosedShell
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <returns></returns>
        public static GeometryElement GetClosedShell(SpatialElement spatialElement)
        {
            // Dispatches on runtime type to the Room or Space overload; other types and null give
            // null. There is no try here; the overloads' own catch handles failures in the shell
            // read.
            GeometryElement geomElement = null;

            if (spatialElement is Space)
            {
                geomElement = SpatialElementUtils.GetClosedShell(spatialElement as Space);
            }

            else if (spatialElement is Room)
            {
                geomElement = SpatialElementUtils.GetClosedShell(spatialElement as Room);

            }

            return geomElement;
        }

        /// <summary>
        ///  Checks if Room Area is not zero
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static bool AreNotZero(Element room)
        {
            // True only for a Room whose Area exceeds 0.0001 in internal square units. A non-room
            // element or null makes temRoom null, the Area read throws, and the catch leaves
            // false. A room with zero area is also false.
            bool isNotZero = false;

            try
            {
                Room temRoom = room as Room;

                if (temRoom.Area > 0.0001)
                {
                    isNotZero = true;
                }


            }
            catch{}

            return isNotZero;
        }

        /// <summary>
        /// Extension that dispatches to the Room or Space overload, both of which return curves
        /// only for a single boundary loop; other types give null.
        /// </summary>
        public static List<Curve> GetBoundaryCurveList(this SpatialElement spatialElement, SpatialElementBoundaryOptions options)
        {
            try
            {
                if (spatialElement is Room)
                {
                    return GetBoundaryCurveList(spatialElement as Room , options);
                }
                else if(spatialElement is Space)
                {
                    return GetBoundaryCurveList(spatialElement as Space, options);
                }
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)  " , ex);
            }

            return null;

        }

        #endregion // Spatial Element

        #region Matching

        /// <summary>
        /// Picks the typed overload by the base element's category and passes matchLevels false,
        /// seperation false and copyLimitOffset true. Levels are therefore left alone, the upper
        /// limit and offset are copied, and the number is not written. baseElement must have a
        /// category, and targetElement must be of the same kind, because the as-cast would
        /// otherwise pass null to the typed overload.
        /// </summary>
        public static void MatchSpaceRoomParameters(Element baseElement, Element targetElement)
        {
            if (baseElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
            {
                MatchSpaceRoomParameters(baseElement as Autodesk.Revit.DB.Architecture.Room, targetElement as Autodesk.Revit.DB.Architecture.Room, false, false, true);
            }
            else if (baseElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MEPSpaces)
            {
                MatchSpaceRoomParameters(baseElement as Autodesk.Revit.DB.Mechanical.Space, targetElement as Autodesk.Revit.DB.Mechanical.Space, false, false, true);
            }
        }

        #region Fresh 3.11


        /// <summary>
        /// Get Room Number
        /// </summary>
        /// <param name="element"></param>
        public static string GetRoomNumberStringBuiltin(Element element)
        {
            // Reads ROOM_NUMBER as a string through ParameterUtils; any exception gives null.
            try
            {
                return ParameterUtils.GetParameterValueString(element, BuiltInParameter.ROOM_NUMBER);
            }
            catch{}

            return null;
        }


        #endregion

        #endregion // Matching

        #endregion

    }
}
