/*
 * Turns the framing members of one host element into CNC machining data and writes that data out.
 * Connection data is gathered first. One path pairs each member with intersecting members, nested
 * sub-components and hosted family instances. The other pairs log members with elements found
 * through solid and void cut relations. Each finished member goes to the virtual
 * AddCalculatedMember. CollectTrussFramingElementCommands then turns a member's connections into
 * command lists and a single command string, using LeftDirection, the document in _docHolder and
 * the GetCncCommandInfo delegate, and ExportData sends the results to the Comments parameter, a
 * file, or screw-count parameters.
 */
using Autodesk.Revit.DB;

using FenveRex.UnitUtilities;
using NordeMex.Geometry;
using NordeMex.Global;
using NordeMex.Utilities;
using NordeMex.ElementUtils.StorageClasses;

using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using NordeMex.ElementUtils;
namespace NordeMex.ElementExtentions.StorageClasses.CNC
{

    using NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses;
    using NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.Connections;

    /// <summary>
    /// Holds the export settings and the host element for one CNC run. It is configured through
    /// public fields, not a constructor. ParentElement and _docHolder must be set before the
    /// collection and export methods are called, and GetCncCommandInfo must also be set before
    /// commands are built for non-log members.
    /// </summary>
    public class CNCElementCollection
    {
        #region Fields
        /// <summary>
        /// Read only by the two file writers. Either CSV value swaps the output extension to .csv,
        /// and OneCSVFile also switches to append mode. The semicolon writer replaces None with
        /// OneCSVFile, and that change stays on the instance.
        /// </summary>
        public CncExportFileFormat exportFileFormat;
        /// <summary>
        /// Sideways direction of the host. It is recomputed at the start of each
        /// CollectTrussFramingElementCommands call and handed to every GetCncCommandCodes call. If
        /// that computation throws, the previous value is kept, which is null on the first call.
        /// </summary>
        public Autodesk.Revit.DB.XYZ LeftDirection;
        /// <summary>
        /// Selects the ExportData branch: Comments parameter, file, or screw counts. Any other
        /// value makes ExportData do nothing.
        /// </summary>
        public TypeOfCncExport CncExportDestination;
        /// <summary>
        /// Passed to CncElementUtils.GetIntersectingMembers. While it equals its default value, the
        /// inside cut offset of non-log members is forced to zero.
        /// </summary>
        public CncType CncExportType = CncType.Howick;
        /// <summary>
        /// Invoked once per member in the first CollectedConnectedMembersForFramingElements
        /// overload, to decide whether end-to-end connections on one line count as intersections.
        /// The default delegate returns false.
        /// </summary>
        public Func<bool> IncludeEndToEndOnSameLineConnection = EndToEndOnSameLineDefault;
        /// <summary>
        /// Maps a command to its code and its start/end dimension. It is used for the straight cut
        /// and for every connection command of non-log members, and for plate end cuts in the
        /// semicolon writer. While it is null those calls throw and are swallowed, so those
        /// commands are left out.
        /// </summary>
        public Func<CncCommand, CncCommandInfo> GetCncCommandInfo;
        /// <summary>
        /// Supplies the project document for every unit conversion, the transactions used by
        /// ExportData, and the project file name written in the FRAMESET header row.
        /// </summary>
        public DocumentContainer _docHolder;
        /// <summary>
        /// Host element whose members are processed. It is passed as parent to every CNCElement
        /// built here, and read by FM_SortMark, Framing_Member_Type, LeftDirection and GetLabel.
        /// </summary>
        public Element ParentElement;
        #endregion
        #region Properties
        /// <summary>
        /// Default for IncludeEndToEndOnSameLineConnection. It is static so that it can initialise
        /// the field.
        /// </summary>
        public static bool EndToEndOnSameLineDefault()
        {
            return false;
        }
        /// <summary>
        /// Header mark of the host. For a wall, the Mark parameter replaces the FM sort mark value
        /// even when Mark is empty. An empty or whitespace result falls back to name plus id, so a
        /// host named Wall A with id 512 and no mark gives "Wall A- ID 512".
        /// </summary>
        public string FM_SortMark
        {
            get
            {
                string v = ParameterUtils.GetParameterValueString(ParentElement, GlobalConstants.ParameterName_FM_SortMark);
                if (ParentElement != null && ParentElement is Wall)
                {
                    v = ParameterUtils.GetParameterValueString(ParentElement, BuiltInParameter.ALL_MODEL_MARK);
                }
                if (string.IsNullOrWhiteSpace(v))
                {
                    v = ParentElement.Name + "- ID " + ParentElement.Id.IntegerValue.ToString();
                }
                return v;
            }
        }
        /// <summary>
        /// Read from the host on every access. An empty value makes ExportDataToFile write its
        /// second header line with the sort mark only.
        /// </summary>
        public string Framing_Member_Type
        {
            get
            {
                return ParameterUtils.GetParameterValueString(ParentElement, GlobalConstants.ParameterName_Framing_Member_Type);
            }
        }
        /// <summary>
        /// Multiplier for screw counts. ExportData overwrites it with each member's type parameter,
        /// so after a CalculateScrews run it holds the last member's value.
        /// </summary>
        public double ScrewCountCoeficient = 1;
        #endregion
        #region Methods
        /// <summary>
        /// Складывает связанные элементы для элементов в которых есть геометрия рамерощих элементов:
        /// как для двойных рам.
        /// Память для коллекции memebersLocationCurvesAll не выделяет , передавать уже заполнеую. 
        /// </summary>
        public void CollectedConnectedMembersForFramingElements(List<FamilyInstance> hostedElements,
            List<CNCElement> memebersLocationCurvesAll, List<CNCElement> memebersLocationCurves,
            CNCElementType trussMemberType)
        {
            // Any exception ends the loop silently. Members already passed to AddCalculatedMember
            // stay processed; the rest are skipped.
            try
            {
                CNCElement member;

                List<CNCElement> otherMembers;

                foreach (CNCElement memberCurve in memebersLocationCurves)
                {
                    if (memberCurve == null || memberCurve.InstanceElement == null || memberCurve.CurveOfInstance == null)
                    {
                        continue;
                    }
                    // A new CNCElement is built for each input curve, with a straight cut as its
                    // own command. Its connections are filled from the shared lists below.
                    member = new CNCElement(ParentElement, memberCurve.InstanceElement, trussMemberType, memberCurve.CurveOfInstance, null, CncCommand.Straight_Cut);

                    // Candidates are searched in the full list, not only in
                    // memebersLocationCurves, so a member of this subset can connect to members
                    // outside it.
                    otherMembers = GetTrussMembersForMember(memberCurve, memebersLocationCurvesAll, hostedElements, IncludeEndToEndOnSameLineConnection());

                    if (otherMembers != null && otherMembers.Count > 0)
                    {
                        member.ConnectedElements.AddRange(otherMembers);
                    }

                    // The base implementation is empty, so the built member is kept only when a
                    // derived class overrides AddCalculatedMember.
                    AddCalculatedMember(trussMemberType, member);
                }
            }
            catch
            {
            }
        }
        public virtual void AddCalculatedMember(CNCElementType trussMemberType, CNCElement member)
        {
        }

        /// <summary>
        /// Hook for derived classes to reclassify a found intersection. The base returns the type
        /// the intersection search already assigned.
        /// </summary>
        public virtual CNCElementType GetCNCElementType(CNCElement intersectingMember)
        {
            return intersectingMember.MemberType;
        }
        /// <summary>
        /// Возвращает коллекцию перескающихся элементов
        /// </summary>
        private List<CNCElement> GetTrussMembersForMember(CNCElement member, List<CNCElement> memebersLocationCurvesAll, 
            List<FamilyInstance> hostedElements,
            bool includeEndToEndOnSameLine = false)
        {
            // Starts empty and is returned as far as it got if anything below throws, because the
            // outer catch swallows every exception.
            List<CNCElement> otherMembers = new List<CNCElement>();
            try
            {
                if (member != null)
                {
                    if (memebersLocationCurvesAll != null && memebersLocationCurvesAll.Count > 0)
                    {
                        // The search uses this instance's CncExportType. Results without a curve
                        // or a connection point are skipped below, because later stages measure
                        // distances from PointOfInstance.
                        List<CNCElement> intersectingMembersTmp = CncElementUtils.GetIntersectingMembers(
                            member, memebersLocationCurvesAll, CncExportType, true, includeEndToEndOnSameLine);

                        if (intersectingMembersTmp != null && intersectingMembersTmp.Count > 0)
                        {
                            foreach (CNCElement intersectingMember in intersectingMembersTmp)
                            {
                                if (intersectingMember == null || intersectingMember.InstanceElement == null
                                    || intersectingMember.CurveOfInstance == null ||
                                    intersectingMember.PointOfInstance == null)
                                {
                                    continue;
                                }
                                CNCElementType cncElementType = GetCNCElementType(intersectingMember);

                                CncCommand command = CncCommand.NONE;

                                string cncCommand = "";

                                // The type-level CNC command text is read only for
                                // middle-to-middle intersections or members of type None. For
                                // every other intersection cncCommand stays empty, and the element
                                // is built with CncCommand.NONE.
                                if (intersectingMember.IsItersectingMidleWithMiddle ||
                                    intersectingMember.MemberType == CNCElementType.None)
                                {
                                    Parameter cncCommandParameter = ParameterUtils.GetParameter(
                                        ElementInfoUtils.GetObjectTypeAsElement(intersectingMember.InstanceElement), GlobalConstants.ParameterName_CNC_Command);

                                    if (cncCommandParameter != null && cncCommandParameter.HasValue)
                                    {
                                        cncCommand = cncCommandParameter.AsString();
                                    }
                                }

                                CNCElement intersectionMemberNew = null;
                                // Empty or whitespace text selects the constructor without a text
                                // code, so a parameter holding only spaces acts like a missing
                                // one.
                                if (string.IsNullOrWhiteSpace(cncCommand))
                                {
                                    intersectionMemberNew = new CNCElement(ParentElement,
                                        intersectingMember.InstanceElement, cncElementType,
                                        intersectingMember.CurveOfInstance, intersectingMember.PointOfInstance, command);

                                }
                                else
                                {
                                    intersectionMemberNew = new CNCElement(ParentElement,
                                        intersectingMember.InstanceElement, cncElementType,
                                        intersectingMember.CurveOfInstance, intersectingMember.PointOfInstance, CncCommand.NONE, cncCommand);
                                }

                                // The new element is built from scratch, so the connection
                                // geometry found by the search must be copied over. Without these
                                // four assignments, the command stage would see default slope,
                                // connection type, direction and end flag.
                                intersectionMemberNew.Slope = intersectingMember.Slope;
                                intersectionMemberNew.TypeOfConnection = intersectingMember.TypeOfConnection;
                                intersectionMemberNew.VectorFromConnection = intersectingMember.VectorFromConnection;
                                intersectionMemberNew.IsIntersectingEndWithOther = intersectingMember.IsIntersectingEndWithOther;

                                otherMembers.Add(intersectionMemberNew);
                            }
                        }
                    }
                    //
                    List<Element> nestedElements = SubComponentsUtils.GetSubComponents(member.InstanceElement);

                    if (nestedElements != null && nestedElements.Count > 0)
                    {
                        // Drops entries that are neither family instances nor located by a point.
                        // Non-family-instance entries that do have a point stay in the list. The
                        // cast below skips them, but they still exclude matching ids from the
                        // hosted pass.
                        nestedElements.RemoveAll(x => !(x is FamilyInstance) && LocationUtils.GetLocationPointPoint(x) == null);
                    }
                    if (nestedElements != null && nestedElements.Count > 0)
                    {
                        foreach (Element nestedElement in nestedElements)
                        {
                            FamilyInstance fi = nestedElement as FamilyInstance;
                            if (fi != null)
                            {
                                XYZ ptFi = LocationUtils.GetLocationPointPoint(fi);

                                if (ptFi != null)
                                {
                                    // Moves the location point onto the member's curve so its
                                    // position is measured along the member. If the projection
                                    // gives null, the raw location point is used.
                                    XYZ projPtPointOnMemberLenghten = ProjectionUtils.GetPointProjected(member.CurveOfInstance, ptFi);

                                    if (projPtPointOnMemberLenghten != null)
                                    {
                                        ptFi = projPtPointOnMemberLenghten;
                                    }

                                    // Literal default command text, used when the instance type
                                    // has no CNC command parameter with a value. A present value
                                    // replaces it.
                                    string cncCommand = "4";
                                    Parameter cncCommandParameter = ParameterUtils.GetParameter(
                                        ElementInfoUtils.GetObjectTypeAsElement(fi),
                                        GlobalConstants.ParameterName_CNC_Command);

                                    if (cncCommandParameter != null && cncCommandParameter.HasValue)
                                    {
                                        cncCommand = cncCommandParameter.AsString();
                                    }

                                    // Characteristic points carry no curve, only the projected
                                    // point, and use CncCommand.NONE together with the text code.
                                    CNCElement otherMember = new CNCElement(ParentElement, fi, CNCElementType.CharacteristicsPoint,
                                        null, ptFi, CncCommand.NONE, cncCommand);

                                    otherMembers.Add(otherMember);
                                }
                            }
                        }
                    }
                    //
                    if (hostedElements != null && hostedElements.Count > 0)
                    {
                        try
                        {
                            // Third source: family instances whose host id equals this member's
                            // id. Exceptions in this block are caught separately, so a failure
                            // here keeps the intersections and nested points already collected.
                            IEnumerable<FamilyInstance> hostedForThisElement = hostedElements
                                .Where((h) => h.Host.Id.IntegerValue == member.InstanceElement.Id.IntegerValue);

                            if (hostedForThisElement != null && hostedForThisElement.Count() > 0)
                            {
                                List<FamilyInstance> hostedForThisElement1 = hostedForThisElement.ToList();

                                hostedForThisElement1.RemoveAll(x => LocationUtils.GetLocationPointPoint(x) == null);

                                if (nestedElements != null && nestedElements.Count > 0)
                                {
                                    // Instances already added as nested sub-components are removed
                                    // by id, so the same point is not reported twice.
                                    hostedForThisElement1.RemoveAll(x => nestedElements.Any((n) => n.Id.IntegerValue == x.Id.IntegerValue));
                                }

                                if (hostedForThisElement1 != null && hostedForThisElement1.Count > 0)
                                {
                                    foreach (FamilyInstance fi in hostedForThisElement1)
                                    {
                                        XYZ ptFi = LocationUtils.GetLocationPointPoint(fi);

                                        if (ptFi != null)
                                        {
                                            XYZ projPtPointOnMemberLenghten = ProjectionUtils.GetPointProjected(member.CurveOfInstance, ptFi);

                                            if (projPtPointOnMemberLenghten != null)
                                            {
                                                ptFi = projPtPointOnMemberLenghten;
                                            }

                                            // Same default text and parameter override as for
                                            // nested elements above.
                                            string cncCommand = "4";

                                            Parameter cncCommandParameter = ParameterUtils.GetParameter(
                                                ElementInfoUtils.GetObjectTypeAsElement(fi),
                                                GlobalConstants.ParameterName_CNC_Command);

                                            if (cncCommandParameter != null && cncCommandParameter.HasValue)
                                            {
                                                cncCommand = cncCommandParameter.AsString();
                                            }

                                            CNCElement otherMember = new CNCElement(ParentElement, fi, CNCElementType.CharacteristicsPoint,
                                                null, ptFi, CncCommand.NONE, cncCommand);

                                            otherMembers.Add(otherMember);
                                        }
                                    }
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
            return otherMembers;
        }

        /// <summary>
        /// Builds a log member with its log-to-log connections and, unless onlyLogs is set, its
        /// other cutting elements. familyInstCurve is used before any try block, so a null argument
        /// throws to the caller.
        /// </summary>
        public static CNCElement CollectConnectedElementsForLog(Element ParentElement, CNCElementType trussMemberType,
            CNCElement familyInstCurve, bool onlyLogs = false)
        {
            CNCElement member = new CNCElement(ParentElement, familyInstCurve.InstanceElement, trussMemberType,
                familyInstCurve.CurveOfInstance, null, NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.CncCommand.Straight_Cut);

            // Lengthening data must exist before the sort below, which measures from
            // LenghtenedStartPoint.
            member.CollectLengheningData(false);


            // Connections come from Revit cut relations, not geometric intersection, so only
            // elements joined to the member by a solid or void cut are found.
            List<Element> allCuttingElements = GetCuttinMembersForMember(familyInstCurve);

            // Cutting elements are split by their type's Usage parameter. Exactly the text Log
            // goes to connected logs, and any other value goes to ConnectedOtherElements. Elements
            // that are not family instances are dropped from both.
            if (allCuttingElements != null && allCuttingElements.Count > 0)
            {
                //1) connection log to log
                List<Element> logs = allCuttingElements.Where(x => x is FamilyInstance &&
                    ParameterUtils.GetParameterValueString((x as FamilyInstance).Symbol,
                    "Usage") == "Log")
                    .Select(log => log).ToList();

                if (logs != null && logs.Count > 0)
                {
                    List<CNCElement> logsAsCNC = new List<CNCElement>();
                    foreach (Element fi in logs)
                    {
                        if (fi is FamilyInstance)
                        {
                            FamilyInstance fiTmp = (fi as FamilyInstance);
                            Curve cnvOfLog = LocationUtils.GetLocationCurveCurve(fi);

                            if (cnvOfLog != null)
                            {
                                // A log needs a location curve to be measured, so cut elements
                                // without one are skipped. Each candidate gets its own lengthening
                                // data before the connection test.
                                CNCElement cncLog = new CNCElement(fiTmp, cnvOfLog, CNCElementType.SimpleLog);

                                cncLog.CollectLengheningData(false);

                                logsAsCNC.Add(cncLog);
                            }
                        }
                    }

                    if (logsAsCNC != null && logsAsCNC.Count > 0)
                    {
                        foreach (CNCElement log in logsAsCNC)
                        {
                            XYZ pointOfConnection = null;
                            // pointOfConnection is filled by reference. A connection is kept only
                            // when both a type other than NONE and a point come back, which
                            // guarantees a PointOfInstance for the sort below.
                            CncConnectionType typeOfConnection = CncConnectionUtils.GetConnectionTypeForLogs(familyInstCurve, log, ref pointOfConnection);

                            if (typeOfConnection != CncConnectionType.NONE && pointOfConnection != null)
                            {
                                // The copy takes the caller's ParentElement and the connection
                                // point, so the stored element describes this joint rather than
                                // the log as a whole.
                                CNCElement log1 = new CNCElement(ParentElement, log.InstanceElement, log.MemberType,
                                    log.CurveOfInstance, pointOfConnection, CncCommand.NONE);
                                log1.TypeOfConnection = typeOfConnection;

                                member.ConnectedElements.Add(log1);
                            }
                        }

                        // может попадаться в точке подключения несколько других уходов, тогда нужно выстраивать их в правильном порядке
                        if (member.ConnectedElements != null && member.ConnectedElements.Count > 0)
                        {
                            // Measured from the lengthened start, the same reference GroupMembers
                            // uses, so list order matches the distances later written to the
                            // command string.
                            member.ConnectedElements = member.ConnectedElements.OrderBy(x =>
                                x.PointOfInstance.DistanceTo(member.LenghtenedStartPoint)).ToList();
                        }
                    }
                }
                //2) connection log to 
                try
                {
                    // With onlyLogs true, non-log cutting elements are ignored. The start, end and
                    // between flags of the command stage are then driven only by log connections
                    // and flanges.
                    if (!onlyLogs)
                    {
                        List<Element> others = allCuttingElements.Where(x => x is FamilyInstance &&
                        ParameterUtils.GetParameterValueString((x as FamilyInstance).Symbol,
                        "Usage") != "Log")
                            .Select(log => log).ToList();

                        if (others != null && others.Count > 0)
                        {
                            member.ConnectedOtherElements.AddRange(others);
                        }
                    }
                }
                catch
                {

                }
            }

            return member;
        }


        /// <summary>
        /// Collects elements linked to the member by cut relations in both directions. Solid cuts
        /// are tried first, and void-instance cuts only when the solid list is empty, separately
        /// for cutters and for cut elements. The lists are merged by id without duplicates, the
        /// member itself is removed, and ids that no longer resolve are skipped. Any exception
        /// returns what was gathered so far.
        /// </summary>
        public static List<Element> GetCuttinMembersForMember(CNCElement member)
        {
            List<Element> intersectingMembersTmp = new List<Element>();

            try
            {
                if (member != null)
                {
                    List<ElementId> ids = SolidSolidCutUtils.GetCuttingSolids(member.InstanceElement).ToList();

                    if (ids == null || (ids != null && ids.Count == 0))
                    {
                        ids = InstanceVoidCutUtils.GetCuttingVoidInstances(member.InstanceElement).ToList();
                    }
                    if (ids == null)
                    {
                        ids = new List<ElementId>();
                    }

                    List<ElementId> ids1 = SolidSolidCutUtils.GetSolidsBeingCut(member.InstanceElement).ToList();

                    if (ids1 == null || (ids1 != null && ids1.Count == 0))
                    {
                        ids1 = InstanceVoidCutUtils.GetElementsBeingCut(member.InstanceElement).ToList();
                    }

                    if (ids1 != null && ids1.Count > 0)
                    {
                        foreach (ElementId id in ids1)
                        {
                            if (id != ElementId.InvalidElementId)
                            {
                                // Duplicate test by integer id, so an element that both cuts and
                                // is cut by the member appears once.
                                if (!ids.Any((x) => x.IntegerValue == id.IntegerValue))
                                {
                                    ids.Add(id);
                                }
                            }
                        }
                    }

                    if (ids != null && ids.Count > 0)
                    {
                        // Removes the member itself in case a cut relation reports it.
                        ids.RemoveAll((x) => x.IntegerValue == member.InstanceElement.Id.IntegerValue);

                        foreach (ElementId id in ids)
                        {
                            Element elem = CollectorUtils.GetElement(member.InstanceElement.Document, id);

                            if (elem != null)
                            {
                                intersectingMembersTmp.Add(elem);
                            }
                        }

                    }
                }
            }
            catch
            {
            }

            return intersectingMembersTmp;
        }

        /// <summary>
        /// Log variant. Every curve in the list is processed, connections come from cut relations
        /// through CollectConnectedElementsForLog, and each result goes to AddCalculatedMember. The
        /// first exception ends the loop silently.
        /// </summary>
        public void CollectedConnectedMembersForFramingElements(List<CNCElement> memebersLocationCurvesAll, CNCElementType trussMemberType)
        {
            try
            {
                CNCElement member;
                foreach (CNCElement memberCurve in memebersLocationCurvesAll)
                {
                    if (memberCurve == null || memberCurve.InstanceElement == null || memberCurve.CurveOfInstance == null)
                    {
                        continue;
                    }

                    member = CollectConnectedElementsForLog(ParentElement, trussMemberType, memberCurve);

                    AddCalculatedMember(trussMemberType, member);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Produces each member's commands. Log members (cncElementType SimpleLog) get only a
        /// comma-separated CommandsString. All others get zero-padded position-plus-code lines in
        /// Commands, the same lines joined by semicolons in CommandsString, and raw pairs in API
        /// units in RawCommandsAndDistances. Commands and raw pairs are appended, so a second run
        /// on the same members duplicates them, while CommandsString is replaced. dutForExport sets
        /// the unit of every written distance.
        /// </summary>
        public void CollectTrussFramingElementCommands<T>(List<T> trussMembers,
            DisplayUnitType dutForExport, CNCElementType cncElementType = CNCElementType.None, bool chamferEnds = false) where T : CNCElement
        {
            try
            {
                try
                {
                    if (ParentElement is Wall)
                    {
                        // Wall orientation crossed with Z, then negated. For example, an
                        // orientation of (0,1,0) crossed with Z is (1,0,0), which negates to
                        // (-1,0,0).
                        LeftDirection = (ParentElement as Wall).Orientation.CrossProduct(XYZ.BasisZ).Negate();
                    }
                    else
                    {
                        // Other hosts use their location line direction crossed with Z, without
                        // negation. A line along (1,0,0) gives (0,-1,0).
                        LeftDirection = LocationUtils.GetVectorOfElementLocationLine(ParentElement).CrossProduct(XYZ.BasisZ);
                    }
                }
                catch
                {
                }


                if (trussMembers != null && trussMembers.Count > 0)
                {
                    foreach (var trussMember in trussMembers)
                    {
                        CNCElement NasOe = (CNCElement)trussMember;

                        List<Tuple<double, string>> commandsAndDistances = new List<Tuple<double, string>>();

                        //----- internal list 
                        List<string> internalCommands = new List<string>();
                        //----- external list
                        string extrenalCommands = string.Empty;

                        if (cncElementType == CNCElementType.SimpleLog)
                        {
                            // The log string starts with width B, height H and lengthened length
                            // in export units, then a literal 1. For example, B 100, H 200 and
                            // length 3000 give "100,200,3000,1," before any cut entries.
                            double beamB = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                BeamUtils.GetBeamB(NasOe.InstanceElement), dutForExport, UnitType.UT_Length, _docHolder.CurrentProjectDocument);

                            extrenalCommands += beamB.ToStringWithZeroDecimals() + ",";

                            double beamH = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                BeamUtils.GetBeamH(NasOe.InstanceElement), dutForExport, UnitType.UT_Length, _docHolder.CurrentProjectDocument);

                            extrenalCommands += beamH.ToStringWithZeroDecimals() + ",";

                            double lenghtenedLenght = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                NasOe.LenghtenedLenght, dutForExport, UnitType.UT_Length, _docHolder.CurrentProjectDocument);

                            extrenalCommands += lenghtenedLenght.ToStringWithZeroDecimals() + ",";

                            extrenalCommands += 1 + ",";

                            // The same lengthened length again, used as the position of the P and
                            // right-end K entries.
                            double memberLenghtConverted = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                NasOe.LenghtenedLenght, dutForExport, UnitType.UT_Length, _docHolder.CurrentProjectDocument);
                            bool cut_Add_Left_End = false;
                            bool cut_Add_Right_End = false;

                            // End cuts are requested only when chamferEnds is passed and the
                            // member's Type_Add_Cut_Ends is true. Each end then follows its own
                            // Cut_Start_End or Cut_End_End flag.
                            if (chamferEnds == true)
                            {
                                var type_Add_Cut_Ends = NasOe.Type_Add_Cut_Ends;

                                if (type_Add_Cut_Ends == true)
                                {
                                    cut_Add_Left_End = NasOe.Cut_Start_End;
                                    cut_Add_Right_End = NasOe.Cut_End_End;
                                }
                            }

                            // These flags mark an end already occupied by another element, and an
                            // occupied end gets no K entry. They are only switched on below, from
                            // other cutting elements, from LOG_CTS or LOG_CTE connections, and
                            // from non-zero flanges.
                            bool elementOnStart = false;
                            bool elementOnEnd = false;
                            bool elementsBetweenStartAndEnd = false;

                            if (NasOe.ConnectedOtherElements != null && NasOe.ConnectedOtherElements.Count > 0)
                            {
                                AnalyzeLogForAdditionalElementsData(NasOe, ref elementOnStart, ref elementOnEnd, ref elementsBetweenStartAndEnd);
                            }

                            try
                            {
                                if (!elementOnStart)
                                {
                                    if (!NasOe.ConnectedElements.IsNullOrEmpty())
                                    {
                                        // Any LOG_CTS connection marks the start as occupied; the
                                        // block below does the same for LOG_CTE and the end.
                                        if (NasOe.ConnectedElements.Any(x => x.TypeOfConnection == CncConnectionType.LOG_CTS))
                                        {
                                            elementOnStart = true;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            try
                            {
                                if (!elementOnEnd)
                                {
                                    if (!NasOe.ConnectedElements.IsNullOrEmpty())
                                    {
                                        if (NasOe.ConnectedElements.Any(x => x.TypeOfConnection == CncConnectionType.LOG_CTE))
                                        {
                                            elementOnEnd = true;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            //

                            if (!elementOnStart)
                            {
                                // A non-zero flange at an end also counts as an occupied end.
                                if (!DoubleUtilities.IsDoublesEqual(NasOe.flangeStart, 0))
                                {
                                    elementOnStart = true;
                                }
                            }
                            if (!elementOnEnd)
                            {                     
                                if (!DoubleUtilities.IsDoublesEqual(NasOe.flangeEnd, 0))
                                {
                                    elementOnEnd = true;
                                }
                            }

                            // AdditionalCutNeeded is only ever set to true here, never reset, so a
                            // true value set earlier on the member survives.
                            if (elementsBetweenStartAndEnd)
                            {
                                NasOe.AdditionalCutNeeded = elementsBetweenStartAndEnd;
                            }

                            if (NasOe.ConnectedElements != null && NasOe.ConnectedElements.Count > 0)
                            {
                                // Connections grouped by converted distance from the lengthened
                                // start. A null result, from an exception or an empty list, goes
                                // to the else branch, which writes only the end entries.
                                var distances = GroupMembers(dutForExport, NasOe, _docHolder.CurrentProjectDocument);


                                if (distances != null && distances.Count > 0)
                                {
                                    // The left K-0 entry is written only when no group lies at
                                    // distance 0, so a connection exactly at the start acts like
                                    // an occupied start.
                                    if (!distances.Keys.Any(x => DoubleUtilities.IsDoublesEqual(x, 0)) && !elementOnStart)
                                    {
                                        if (cut_Add_Left_End)
                                        {
                                            extrenalCommands += CncCommand.K + "-0" + ",";
                                        }
                                    }    

                                    // Each group yields the A form, the V form, or a bare
                                    // distance. For example, a group at 1200 whose connections are
                                    // all LOG_FCB gives "1200-A".
                                    foreach (var pair in distances)
                                    {
                                        bool isHSBInProgress = false;
                                        bool isHSTInProgress = false;

                                        // All connections must be LOG_FCB, or all must be LOG_HCB;
                                        // a group mixing the two matches neither test. The V test
                                        // below works the same way with LOG_FCT and LOG_HCT.
                                        if (pair.Value.All(x => x.TypeOfConnection == CncConnectionType.LOG_FCB)
                                            || pair.Value.All(x => x.TypeOfConnection == CncConnectionType.LOG_HCB))

                                        {
                                            extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(pair.Key)
                                                               + "-" + CncCommand.A + ",";
                                            isHSBInProgress = true;
                                        }

                                        if (pair.Value.All(x => x.TypeOfConnection == CncConnectionType.LOG_FCT)
                                                            || pair.Value.All(x => x.TypeOfConnection == CncConnectionType.LOG_HCT))
                                        {
                                            extrenalCommands +=
                                                    DoubleUtilities.ToStringWithZeroDecimals(pair.Key) +
                                                    "-" + CncCommand.V + ",";
                                            isHSTInProgress = true;
                                        }

                                        // A bare distance is written only when the group is
                                        // neither A nor V and holds no LOG_CTS or LOG_CTE
                                        // connection. Groups holding those connections write no
                                        // entry of their own; their ends are covered by the start
                                        // and end flags.
                                        if (isHSTInProgress == false && isHSBInProgress == false)
                                        {
                                            // cross
                                            if (!pair.Value.Any(x => x.TypeOfConnection == CncConnectionType.LOG_CTS)
                                                && !pair.Value.Any(x => x.TypeOfConnection == CncConnectionType.LOG_CTE))
                                            {
                                                extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(pair.Key) + ",";
                                            }
                                        }
                                    }

                                    // The right K follows P. It is skipped when a group sits
                                    // exactly at the lengthened length or the end is occupied.
                                    // Example with both ends cut, one cross group at 1500 and
                                    // length 3000: "K-0,1500,3000-P,3000-K,", then ";" (K and P
                                    // standing for the text of those commands).
                                    bool cutRightEnd = cut_Add_Right_End
                                        && !distances.Keys.Any(x => DoubleUtilities.IsDoublesEqual(x, memberLenghtConverted))
                                        && !elementOnEnd;

                                    extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(memberLenghtConverted) +
                                                        "-" + CncCommand.P + ",";

                                    if (cutRightEnd)
                                    {
                                        extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(memberLenghtConverted) +
                                                            "-" + CncCommand.K + ",";
                                    }
                                }
                                else
                                {
                                    // No groups came back: only the optional start K, the P entry
                                    // at full length and the optional end K are written.
                                    if (!elementOnStart)
                                    {
                                        if (cut_Add_Left_End)
                                        {
                                            extrenalCommands += CncCommand.K + "-0" + ",";
                                        }
                                    }

                                    extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(memberLenghtConverted) +
                                                        "-" + CncCommand.P + ",";

                                    if (!elementOnEnd)
                                    {
                                        if (cut_Add_Right_End)
                                        {
                                            extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(memberLenghtConverted) +
                                                                "-" + CncCommand.K + ",";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No connected elements: the same three end entries as in the
                                // branch above.
                                if (!elementOnStart)
                                {
                                    if (cut_Add_Left_End)
                                    {
                                        extrenalCommands += CncCommand.K + "-0" + ",";
                                    }
                                }

                                extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(memberLenghtConverted) +
                                                    "-" + CncCommand.P + ",";

                                if (!elementOnEnd)
                                {
                                    if (cut_Add_Right_End)
                                    {
                                        extrenalCommands += DoubleUtilities.ToStringWithZeroDecimals(memberLenghtConverted) +
                                                            "-" + CncCommand.K + ",";
                                    }
                                }
                            }
                            // Ends each log's string. For log members, Commands and
                            // RawCommandsAndDistances receive nothing.
                            extrenalCommands += ";";
                        }
                        else
                        {
                            // Non-log members: how the member is lengthened depends on whether the
                            // host is a wall.
                            NasOe.CollectLengheningData(ParentElement is Wall);

                            if (NasOe.ConnectedElements != null && NasOe.ConnectedElements.Count > 0)
                            {
                                // memberVec is taken from the unlengthened ends before
                                // LengthenLine moves them by reference. After that, ptGlobalStart
                                // and ptGlobalEnd are the lengthened ends that every distance
                                // below is measured from.
                                XYZ ptGlobalStart = CurveUtils.GetEndPoint(NasOe.CurveOfInstance, 0);
                                XYZ ptGlobalEnd = CurveUtils.GetEndPoint(NasOe.CurveOfInstance, 1);

                                XYZ memberVec = VectorUtils.GetVector(ptGlobalStart, ptGlobalEnd);

                                CurveUtils.LengthenLine(ref ptGlobalStart, ref ptGlobalEnd, NasOe.startLenght, NasOe.endLenght);

                                // Connections are sorted from the lengthened start, so commands
                                // come out in order along the member.
                                NasOe.ConnectedElements = NasOe.ConnectedElements.OrderBy(x =>
                                    x.PointOfInstance.DistanceTo(ptGlobalStart)).ToList();


                                foreach (var connectedElement in NasOe.ConnectedElements)
                                {
                                    try
                                    {
                                        // Holds the distance of the connection point from the
                                        // lengthened start, passed as a position to
                                        // GetCncCommandCodes. The variable is reused below for
                                        // each converted command position.
                                        double angle = connectedElement.PointOfInstance.DistanceTo(ptGlobalStart);

                                        double cutOffsetOutside = 0;
                                        double cutOffsetInside = 0;
                                        // If anything in the offset computation throws, both
                                        // offsets stay 0 and the commands are still generated.
                                        try
                                        {
                                            // Direction of the connected element. For end-type
                                            // joints it is negated when the joint is nearer the
                                            // connected curve's end 1 than its end 0.
                                            XYZ vecMemberFinish = LocationUtils.GetVectorOfElementLocationLine(connectedElement.InstanceElement);

                                            bool isEndConnectedElement = CncConnectionTypeUtils.IsEndToEndConnection(connectedElement.TypeOfConnection)
                                                || CncConnectionTypeUtils.IsEndPointToMiddleConnection(connectedElement.TypeOfConnection);

                                            if (isEndConnectedElement)
                                            {
                                                if (connectedElement.PointOfInstance.DistanceTo(CurveUtils.GetEndPoint(connectedElement.CurveOfInstance, 0))
                                                        > connectedElement.PointOfInstance.DistanceTo(CurveUtils.GetEndPoint(connectedElement.CurveOfInstance, 1)))
                                                {
                                                    vecMemberFinish = vecMemberFinish.Negate();
                                                }
                                            }

                                            double angle1 = AngleUtils.GetRealAngle(memberVec, vecMemberFinish);
                                            double angle2 = angle1;

                                            // For middle-to-middle joints the direction is
                                            // reversed once. This member's facing orientation
                                            // decides which angle uses the reversed vector: a
                                            // positive dot product recomputes angle2 (inside
                                            // offset), otherwise angle1 (outside offset).
                                            if (CncConnectionTypeUtils.IsMiddleToMiddleConnection(connectedElement.TypeOfConnection))
                                            {
                                                if (NasOe.InstanceElement.FacingOrientation.DotProduct(vecMemberFinish) > 0)
                                                {
                                                    vecMemberFinish = vecMemberFinish.Negate();
                                                    angle2 = AngleUtils.GetRealAngle(memberVec, vecMemberFinish);
                                                }
                                                else
                                                {
                                                    vecMemberFinish = vecMemberFinish.Negate();
                                                    angle1 = AngleUtils.GetRealAngle(memberVec, vecMemberFinish);
                                                }
                                            }

                                            // Offsets are computed only when angle1 leaves a
                                            // remainder above 0.001 rad after division by 90
                                            // degrees, so at exactly 90 degrees both stay 0. At 45
                                            // degrees tan is 1, so a Face Offset of 0.1 gives 0.1;
                                            // at 60 degrees, 0.1 / 1.732 gives about 0.058.
                                            if (angle1 % (Math.PI * 0.5) > 0.001)
                                            {
                                                cutOffsetOutside = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(NasOe.InstanceElement, "Face Offset") / Math.Tan(angle1);
                                                cutOffsetInside = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(NasOe.InstanceElement, "Cut Offset") / Math.Tan(angle2);
                                            }

                                            if (CncExportType == CncType.Howick)
                                            {
                                                cutOffsetInside = 0;
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        // Commands come back as (distance in API units, code)
                                        // pairs. A failure for one connection skips only that
                                        // connection.
                                        List<Tuple<double, string>> commands = NasOe.GetCncCommandCodes(GetCncCommandInfo,
                                            connectedElement, angle, ptGlobalStart.DistanceTo(ptGlobalEnd),
                                            ptGlobalStart, ptGlobalEnd, cutOffsetOutside, cutOffsetInside, LeftDirection);


                                        foreach (Tuple<double, string> command in commands)
                                        {
                                            // Each distance is converted to export units, rounded
                                            // to a whole number by Math.Round's default
                                            // midpoint-to-even rule, and padded to five digits.
                                            // For example, 123.4 gives "00123" followed by a space
                                            // and the code, and 2.5 rounds to 2.
                                            angle = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                                command.Item1, dutForExport, UnitType.UT_Length, _docHolder.CurrentProjectDocument);
                                            angle = Math.Round(angle);

                                            string command2 = angle.ToString("00000") + " " + command.Item2;
                                            internalCommands.Add(command2);

                                            extrenalCommands += command2 + ";";
                                        }

                                        // The unconverted pairs are kept for the semicolon writer,
                                        // which does its own conversion to millimetres.
                                        commandsAndDistances.AddRange(commands);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            // The straight cut is placed at the full lengthened length (curve
                            // length plus both extensions) when GetCncCommandInfo gives it a
                            // non-blank code.
                            try
                            {
                                string straightCut = GetCncCommandInfo(CncCommand.Straight_Cut).CommandCode;
                                if (!string.IsNullOrWhiteSpace(straightCut))
                                {
                                    double d4Start = NasOe.CurveOfInstance.Length + NasOe.startLenght + NasOe.endLenght;

                                    d4Start = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                        d4Start, dutForExport, UnitType.UT_Length, _docHolder.CurrentProjectDocument);
                                    d4Start = Math.Round(d4Start);

                                    string command4 = d4Start.ToString("00000") + " " + straightCut;
                                    internalCommands.Add(command4);

                                    extrenalCommands += command4 + ";";

                                    commandsAndDistances.Add(new Tuple<double, string>(
                                        NasOe.CurveOfInstance.Length + NasOe.startLenght + NasOe.endLenght,
                                        straightCut));
                                }
                            }
                            catch
                            {
                            }
                            // Sorting the zero-padded strings orders them by position for values
                            // up to 99999. Distinct then drops identical lines, such as two
                            // connections giving the same code at the same rounded position.
                            // CommandsString was built earlier, so it keeps duplicates in
                            // connection order.
                            internalCommands.Sort();
                            internalCommands = internalCommands.Distinct().ToList();
                        }
                        NasOe.Commands.AddRange(internalCommands);
                        NasOe.RawCommandsAndDistances.AddRange(commandsAndDistances);
                        NasOe.CommandsString = extrenalCommands;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only field ConnectedOtherElements  - is analyzed.
        /// </summary>
        /// <param name="member"></param>
        /// <param name="elementOnStart"></param>
        /// <param name="elementOnEnd"></param>
        /// <param name="elementsBetweenStartAndEnd"></param>
        public static void AnalyzeLogForAdditionalElementsData(CNCElement member,
            ref bool elementOnStart, ref bool elementOnEnd,
            ref bool elementsBetweenStartAndEnd)
        {
            // Flags are only set to true, never cleared, so the caller's initial values remain
            // when nothing matches. An exception stops the analysis with whatever flags are
            // already set. Only other elements with a straight location line are considered.
            if (member != null && member.ConnectedOtherElements != null && member.ConnectedOtherElements.Count > 0)
            {
                try
                {
                    // Half the member width is the tolerance for a crossing near an end. For
                    // example, B 0.5 gives 0.25, so an intersection 0.2 from the lengthened start
                    // sets elementOnStart.
                    double member_LogBeamB = BeamUtils.GetBeamB(member.InstanceElement);

                    if (!DoubleUtilities.IsDoublesEqual(member_LogBeamB, 0))
                    {
                        member_LogBeamB = member_LogBeamB / 2.0;
                    }
                    List<Tuple<Curve, Element>> parallelOtherElem = new List<Tuple<Curve, Element>>();

                    // Parallel elements are set aside for the between test. Non-parallel ones are
                    // tested in order: passing through a lengthened end, then through an original
                    // curve end, then crossing within half the width of a lengthened end. The
                    // first test that matches chooses the nearer end.
                    foreach (Element otherElementOfDifferentType in member.ConnectedOtherElements)
                    {
                        Curve existedElementCurve = LocationUtils.GetLocationCurveCurve(otherElementOfDifferentType);
                        if (existedElementCurve != null && existedElementCurve is Line)
                        {
                            if (CurveUtils.AreParallel(existedElementCurve, member.LenghtenedLine))
                            {
                                parallelOtherElem.Add(new Tuple<Curve, Element>(existedElementCurve, otherElementOfDifferentType));
                            }
                            else
                            {
                                // The intersection point is computed up front but used only by the
                                // third test.
                                XYZ ptIntersection = IntersectionUtils.GetCurvesIntersectionPoint(
                                    existedElementCurve, member.LenghtenedLine);

                                if (CurveUtils.IsOnCurve(existedElementCurve, member.LenghtenedStartPoint)
                                    || CurveUtils.IsOnCurve(existedElementCurve, member.LenghtenedEndPoint))
                                {
                                    if (existedElementCurve.Distance(member.LenghtenedStartPoint) <
                                        existedElementCurve.Distance(member.LenghtenedEndPoint))
                                    {
                                        elementOnStart = true;
                                    }
                                    else
                                    {
                                        elementOnEnd = true;
                                    }
                                }
                                else if (CurveUtils.IsOnCurve(existedElementCurve, CurveUtils.GetEndPoint(member.CurveOfInstance, 0))
                                    || CurveUtils.IsOnCurve(existedElementCurve, CurveUtils.GetEndPoint(member.CurveOfInstance, 1)))
                                {
                                    if (existedElementCurve.Distance(CurveUtils.GetEndPoint(member.CurveOfInstance, 0)) <
                                        existedElementCurve.Distance(CurveUtils.GetEndPoint(member.CurveOfInstance, 1)))
                                    {
                                        elementOnStart = true;
                                    }
                                    else
                                    {
                                        elementOnEnd = true;
                                    }
                                }
                                else if (ptIntersection != null && !CurveUtils.AreParallel(existedElementCurve, member.LenghtenedLine))
                                {
                                    double dist1 = ptIntersection.DistanceTo(member.LenghtenedStartPoint);
                                    double dist2 = ptIntersection.DistanceTo(member.LenghtenedEndPoint);

                                    // Within tolerance of either end, the nearer end wins. Equal
                                    // distances go to the end flag.
                                    if (member_LogBeamB > dist1 || DoubleUtilities.IsDoublesEqual(member_LogBeamB, dist1)
                                        || member_LogBeamB > dist2 || DoubleUtilities.IsDoublesEqual(member_LogBeamB, dist2))
                                    {
                                        if (dist1 < dist2)
                                        {
                                            elementOnStart = true;
                                        }
                                        else
                                        {
                                            elementOnEnd = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (parallelOtherElem != null && parallelOtherElem.Count > 0)
                    {
                        // Tolerance for parallel elements is half the height H, or half of B when
                        // H is zero. For example, H 0.4 gives 0.2.
                        double beamHOfUpperMember = BeamUtils.GetBeamH(member.InstanceElement);

                        if (DoubleUtilities.IsDoublesEqual(beamHOfUpperMember, 0))
                        {
                            beamHOfUpperMember = BeamUtils.GetBeamB(member.InstanceElement);
                        }

                        if (!DoubleUtilities.IsDoublesEqual(beamHOfUpperMember, 0))
                        {
                            beamHOfUpperMember = beamHOfUpperMember / 2.0;
                        }

                        foreach (Tuple<Curve, Element> parallelElem in parallelOtherElem)
                        {
                            // An endpoint of a parallel element within that distance of the
                            // lengthened line marks elements between start and end. One match is
                            // enough, so the loop stops.
                            double dist11 = member.LenghtenedLine.Distance(CurveUtils.GetEndPoint(parallelElem.Item1, 0));
                            double dist22 = member.LenghtenedLine.Distance(CurveUtils.GetEndPoint(parallelElem.Item1, 1));

                            if ((dist11 < beamHOfUpperMember || DoubleUtilities.IsDoublesEqual(dist11, beamHOfUpperMember))
                                || (dist22 < beamHOfUpperMember || DoubleUtilities.IsDoublesEqual(dist22, beamHOfUpperMember)))
                            {
                                elementsBetweenStartAndEnd = true;
                                break;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Возвращает словарь - ключ расстояние
        /// </summary>
        public static Dictionary<double, List<CNCElement>> GroupMembers(DisplayUnitType dutForExport, CNCElement member, Document doc)
        {
            // Keys are distances from the lengthened start, converted to dutForExport through
            // CovertFromApiWithRounding, grouped by exact equality of the converted values and
            // sorted ascending. For example, connections at 1200, 1200 and 2400 give {1200: two
            // members, 2400: one}. An empty connection list or any exception returns null, not an
            // empty dictionary.
            try
            {
                Dictionary<double, List<CNCElement>> distances = new Dictionary<double, List<CNCElement>>();

                List<CNCElement> conMembers = member.ConnectedElements;

                var dists = conMembers.Select(m => new
                {
                    m,
                    dist = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                        member.LenghtenedStartPoint.DistanceTo(m.PointOfInstance), dutForExport, UnitType.UT_Length, doc)
                })
                .GroupBy(e => e.dist, e => new { e.m }).OrderBy(distGroup => distGroup.Key);
                if (dists != null && dists.Count() > 0)
                {
                    foreach (var g in dists)
                    {
                        distances.Add(g.Key, new List<CNCElement>());
                        foreach (var p in g)
                        {
                            if (p != null && p.m != null)
                            {
                                distances[g.Key].Add(p.m);
                            }
                        }
                    }
                    return distances;
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Sends finished member results to the destination chosen by CncExportDestination. Access
        /// and I/O errors are rethrown to the caller; every other exception is swallowed. filePath
        /// may come back changed to a .csv path.
        /// </summary>
        public void ExportData<T>(List<T> trussMembers, ref string filePath, string exportFolderName,
            CncType cncType = CncType.SimpleLog) where T : CNCElement
        {
            try
            {
                if (trussMembers != null && trussMembers.Count > 0)
                {
                    if (this.CncExportDestination == TypeOfCncExport.CommentsParameter)
                    {
                        // All Comments writes share one transaction, which is committed after the
                        // loop.
                        _docHolder.StartTransaction("Export CNC", null);

                        foreach (var trussMember in trussMembers)
                        {
                            CNCElement trussM = (CNCElement)trussMember;

                            ParameterUtils.SetParameterValue(trussM.InstanceElement, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS,
                                trussM.CommandsString);
                        }

                        _docHolder.CommitTransaction(false, false);
                    }
                    else if (this.CncExportDestination == TypeOfCncExport.ExportFileClasic)
                    {
                        // The writer is chosen by the cncType argument, not by the CncExportType
                        // field: one value selects the semicolon writer, and any other selects the
                        // text writer.
                        if (cncType == CncType.HowickMetroll)
                        {
                            ExportDataToFileHowick(trussMembers, ref filePath, exportFolderName, cncType);
                        }
                        else
                        {
                            ExportDataToFile(trussMembers, ref filePath, exportFolderName, cncType);
                        }
                    }
                    else if (this.CncExportDestination == TypeOfCncExport.CalculateScrews)
                    {
                        _docHolder.StartTransaction("Export CNC", null);

                        foreach (var trussMember in trussMembers)
                        {
                            CNCElement trussM = (CNCElement)trussMember;

                            int numberScrews = 0;
                            try
                            {
                                // Screws are counted as command lines containing SCREW_COUNT, then
                                // scaled by the type's Screw Calculation Parameter, with 0
                                // replaced by 1. Convert.ToInt32 rounds half to even, so 7 lines
                                // at 1.5 give 10.5 and then 10. A failure leaves numberScrews at
                                // the last value it reached.
                                numberScrews = trussM.Commands.FindAll(x => x.Contains("SCREW_COUNT")).Count;

                                ScrewCountCoeficient = ParameterUtils.GetParameterValueAsDoubleNotNullable(
                                                                trussM.InstanceElement.Symbol, "Screw Calculation Parameter");
                                if (ScrewCountCoeficient == 0) ScrewCountCoeficient = 1;


                                numberScrews = Convert.ToInt32(numberScrews * ScrewCountCoeficient);
                            }
                            catch
                            {
                            }
                            // The count goes to FM Number of Screws when the instance has that
                            // parameter, and otherwise to FM Number of Connectors.
                            if (ParameterUtils.GetParameter(trussM.InstanceElement, "FM Number of Screws") != null)
                            {
                                ParameterUtils.SetParameterValue(trussM.InstanceElement, "FM Number of Screws",
                                                 (double)numberScrews);
                            }
                            else
                            {
                                ParameterUtils.SetParameterValue(trussM.InstanceElement, "FM Number of Connectors",
                                    (double)numberScrews);
                            }
                        }

                        _docHolder.CommitTransaction(false, false);
                    }
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                throw;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a plain text layout. The header is the folder name and then the host's type and
        /// sort mark. Each member then gets either one line of sort mark and CommandsString for log
        /// exports, or a member line followed by one indented line per command.
        /// </summary>
        private void ExportDataToFile<T>(List<T> trussMembers, ref string filePath, string exportFolderName,
            CncType cncType) where T : CNCElement

        {
            try
            {
                FileMode mode = FileMode.Create;

                if (exportFileFormat == CncExportFileFormat.OneCSVFile || exportFileFormat == CncExportFileFormat.TwoCSVFiles)
                {
                    // Either CSV format replaces the extension in the caller's path, so walls.txt
                    // becomes walls.csv in the same folder, and the new path is returned through
                    // the ref parameter.
                    filePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath)) + ".csv";
                }
                if (exportFileFormat == CncExportFileFormat.OneCSVFile)
                {
                    mode = FileMode.Append;
                }

                // In Create mode the file is truncated and the header is written every time. In
                // Append mode the header is written only when the file did not exist, so
                // successive hosts appended to one file share the first header.
                bool fileExist = mode == FileMode.Append && File.Exists(filePath);
                using (FileStream fs = new FileStream(filePath, mode))
                {
                    using (TextWriter sw = new StreamWriter(fs))
                    {
                        if (!fileExist)
                        {
                            sw.WriteLine(exportFolderName);

                            if (!string.IsNullOrWhiteSpace(Framing_Member_Type))
                            {
                                sw.WriteLine(" " + Framing_Member_Type + " " + FM_SortMark);
                            }
                            else
                            {
                                sw.WriteLine(" " + FM_SortMark);
                            }
                        }

                        foreach (var trussMember in trussMembers)
                        {
                            CNCElement trussM = (CNCElement)trussMember;

                            // && binds before ||. A member qualifies when it is non-null with a
                            // sort mark and at least one command, or, for log exports, when its
                            // CommandsString is not blank.
                            if (trussM != null && !string.IsNullOrWhiteSpace(trussM.FM_SortMark) && trussM.Commands != null && trussM.Commands.Count > 0
                                || (cncType == CncType.SimpleLog && !string.IsNullOrWhiteSpace(trussM.CommandsString)))
                            {
                                if (cncType == CncType.SimpleLog)
                                {
                                    sw.WriteLine("  " + trussM.FM_SortMark + "," + trussM.CommandsString);
                                }
                                else
                                {
                                    // Non-log member line: framing member type, sort mark and type
                                    // name, followed by each command indented by three spaces.
                                    sw.WriteLine("  " + trussM.FramingMemberType + " " + trussM.FM_SortMark + " " +
                                                trussM.InstanceElement.Symbol.Name);

                                    foreach (var command in trussM.Commands)
                                    {
                                        sw.WriteLine("   " + command);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                throw;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the semicolon-separated layout in millimetres, whatever display unit is used
        /// elsewhere. A three-row header is followed by one COMPONENT line per member, carrying its
        /// label, length and code;distance pairs. Members without a sort mark or without raw
        /// command pairs are skipped.
        /// </summary>
        private void ExportDataToFileHowick<T>(List<T> trussMembers, ref string filePath, string exportFolderName,
            CncType cncType) where T : CNCElement
        {

            try
            {
                // None is treated as OneCSVFile, and the field keeps that value for later calls.
                if (exportFileFormat == CncExportFileFormat.None)
                {
                    exportFileFormat = CncExportFileFormat.OneCSVFile;
                }
                FileMode mode = FileMode.Create;

                if (exportFileFormat == CncExportFileFormat.OneCSVFile || exportFileFormat == CncExportFileFormat.TwoCSVFiles)
                {
                    filePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath)) + ".csv";
                }
                if (exportFileFormat == CncExportFileFormat.OneCSVFile)
                {
                    mode = FileMode.Append;
                }

                bool fileExist = mode == FileMode.Append && File.Exists(filePath);
                using (FileStream fs = new FileStream(filePath, mode))
                {
                    using (TextWriter writer = new StreamWriter(fs))
                    {
                        // Five trailing semicolons pad the header rows, so the first row reads
                        // UNIT;MILLIMETRE;;;;;.
                        string endLines = ";;;;;";

                        if (!fileExist)
                        {
                            //UNIT;MILLIMETRE;;;;;
                            //FRAMESET;User_FM_SortMark;DeliveryName;;;;;
                            writer.WriteLine("UNIT;MILLIMETRE" + endLines);
                            writer.WriteLine("PROFILE;DEFAULT_PROFILE;" + endLines);
                            // The FRAMESET row carries the host sort mark and the project file
                            // name without extension.
                            writer.WriteLine(string.Format("FRAMESET;{0};{1}", FM_SortMark, _docHolder.CurrentProjectFileNameWithoutExtension) + endLines);
                        }

                        IEqualityComparer<Tuple<double, string>> comparerTuble = new TupleDoubleStringComparer();

                        // Host direction, computed once and shared by every GetLabel call below.
                        var vecOfHostElementLocationLine = LocationUtils.GetVectorOfElementLocationLine(ParentElement);
                        //write members
                        foreach (var trussMember in trussMembers)
                        {
                            CNCElement trussM = (CNCElement)trussMember;

                            if (trussM != null && !string.IsNullOrWhiteSpace(trussM.FM_SortMark) &&
                                trussM.RawCommandsAndDistances != null && trussM.RawCommandsAndDistances.Count > 0)
                            {
                                // Member length in millimetres rounded to one decimal, so 2437.46
                                // becomes 2437.5. The quantity field after the label is always 1.
                                double memberLenghtConverted = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                    trussM.memberLenght, DisplayUnitType.DUT_MILLIMETERS, UnitType.UT_Length, _docHolder.CurrentProjectDocument);


                                memberLenghtConverted = Math.Round(memberLenghtConverted, 1);


                                var nameOfLabel = GetLabel(trussM, vecOfHostElementLocationLine);

                                writer.Write(string.Format("COMPONENT;{0};{1};{2};{3};",
                                    trussM.FM_SortMark, nameOfLabel, 1, memberLenghtConverted));

                                // Plate members get an End_Truss entry at its
                                // DimensionFromStartEnd when CUT_ANGLE_START is non-zero, and at
                                // memberLenght minus that dimension when CUT_ANGLE_END is
                                // non-zero. These pairs go into the member's own
                                // RawCommandsAndDistances, so they remain there after the export.
                                if (trussM.MemberType.IsPlate())
                                {
                                    if (ParameterUtils.GetParameterValueAsDoubleNotNullable(trussM.InstanceElement, GlobalSettings.CUT_ANGLE_START) != 0)
                                    {
                                        var command1 = GetCncCommandInfo(CncCommand.End_Truss);

                                        trussM.RawCommandsAndDistances.Add(new Tuple<double, string>(
                                            command1.DimensionFromStartEnd, command1.CommandCode));
  
                                    }
                                    if (ParameterUtils.GetParameterValueAsDoubleNotNullable(trussM.InstanceElement, GlobalSettings.CUT_ANGLE_END) != 0)
                                    {

                                        var command1 = GetCncCommandInfo(CncCommand.End_Truss);

                                        trussM.RawCommandsAndDistances.Add(new Tuple<double, string>(

                                            trussM.memberLenght-command1.DimensionFromStartEnd, command1.CommandCode));
                                    }
                                }


                                // Pairs are ordered by distance and reduced with
                                // TupleDoubleStringComparer. The result replaces the member's own
                                // list.
                                trussM.RawCommandsAndDistances =
                                    trussM.RawCommandsAndDistances.OrderBy(X=>X.Item1).Distinct(comparerTuble).ToList();

                                List<string> listOfCommands = new List<string>();
                                foreach (var command in trussM.RawCommandsAndDistances)
                                {
                                    // memberLenghtConverted is reused here for each command's
                                    // distance in millimetres, rounded to one decimal.
                                    memberLenghtConverted = FenveRex.UnitUtilities.MyUnit.CovertFromApiWithRounding(
                                    command.Item1, DisplayUnitType.DUT_MILLIMETERS, UnitType.UT_Length, _docHolder.CurrentProjectDocument);
                                    memberLenghtConverted = Math.Round(memberLenghtConverted, 1);

                                    listOfCommands.Add(command.Item2 + ";" + memberLenghtConverted + ";");
                                }

                                // Removing duplicate text after rounding drops pairs that became
                                // equal only once rounded to 0.1 mm.
                                listOfCommands = listOfCommands.Distinct().ToList();
                                listOfCommands.ForEach(x => writer.Write(x));
                                    

                                
                                // All pairs are written on the COMPONENT line, and this newline
                                // ends the member's row.
                                writer.Write(writer.NewLine);
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                throw;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns LABEL_NRM when the member's location direction crossed with its facing
        /// orientation, then negated, differs from the host direction crossed with Z. It returns
        /// LABEL_INV when the two match or when anything throws.
        /// </summary>
        private string GetLabel(CNCElement member, XYZ vecOfHostElementLocationLine)
        {
            string labelName = "LABEL_INV";
            try
            {
                var crossZ = vecOfHostElementLocationLine.CrossProduct(XYZ.BasisZ);
                var vecOfMembetElementLocationLine = LocationUtils.GetVectorOfElementLocationLine(member.InstanceElement);
                var crossFacingOrientation = vecOfMembetElementLocationLine.CrossProduct(member.InstanceElement.FacingOrientation).Negate();

                if (!VectorUtils.IsVectorsEqual(crossFacingOrientation, crossZ))
                {
                    labelName = "LABEL_NRM";
                }
            }
            catch
            {
            }
            return labelName;
        }

        #endregion
    }
}
