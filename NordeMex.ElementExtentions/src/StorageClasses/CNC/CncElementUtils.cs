/*
 * Turns Revit family instances into CNC elements that carry a location curve. For one such
 * element, it then finds every other element whose curve crosses it and records how the two
 * connect. The list ExtractLocationCurvesForTrussMembers builds holds the element, curve and type
 * that GetIntersectingMembers reads from each entry of allMembers. For each intersection, the
 * connection type comes from CncConnectionUtils.GetConnectionType, and the angle between the two
 * curves is stored as Slope. Both methods swallow exceptions: the first returns what it built so
 * far, and the second returns null.
 */
using NordeMex.ElementUtils.StorageClasses;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace NordeMex.ElementExtentions.StorageClasses.CNC
{
    public static class CncElementUtils
    {        
        /// <summary>
        /// Builds one CNCElement per non-null instance that has a location curve, and tags all of
        /// them with the same cncElementType. Instances without a curve are dropped, so the result
        /// can be shorter than members. A null members list throws inside the try and yields an
        /// empty list.
        /// </summary>
        public static List<CNCElement> ExtractLocationCurvesForTrussMembers(List<FamilyInstance> members, CNCElementType cncElementType)
        {
            List<CNCElement> locationCurvesOfMEmbers = new List<CNCElement>();
            try
            {
                foreach (FamilyInstance truss in members)
                {
                    if (truss != null)
                    {
                        Curve curveOfMember = NordeMex.Geometry.LocationUtils.GetLocationCurveCurve(truss);
                        if (curveOfMember != null)
                        {
                            #region Calculate Face Offset if steel

                            // Only members whose B value from BeamUtils.GetB is below this
                            // threshold get the face-offset shift; every other member keeps its
                            // location curve unchanged.
                            if (NordeMex.ElementUtils.BeamUtils.GetB(truss) < 0.032808399)
                            {
                                double faceOfset = NordeMex.ElementUtils.ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(truss, "Face Offset");
                                // A Face Offset of exactly zero leaves the curve where it is.
                                if (faceOfset != 0)
                                {
                                    // The shift is the offset minus half of B, applied against the
                                    // facing direction. For example, Face Offset 0.02 and B 0.02
                                    // give 0.02 - 0.01 = 0.01 along the negated FacingOrientation.
                                    double moveAmount = faceOfset - NordeMex.ElementUtils.BeamUtils.GetB(truss) / 2;
                                    XYZ moveNormal = truss.FacingOrientation.Negate();
                                    XYZ move = moveNormal * moveAmount;
                                    curveOfMember = NordeMex.Geometry.LineUtils.MoveLine(curveOfMember as Line, move);
                                }
                            }
                            #endregion
                            locationCurvesOfMEmbers.Add(new CNCElement(truss, curveOfMember, cncElementType));
                        }
                    }
                }
            }
            catch
            {

            }
            // If any call throws partway through, the elements added before the failure are still
            // returned.
            return locationCurvesOfMEmbers;
        }
        /// <summary>
        /// Checks analyzedMemeber against every other member and keeps those whose curves intersect
        /// it. Each one is wrapped in a new CNCElement that records the intersection point,
        /// connection type, direction vector and relative angle. Returns null if anything throws,
        /// so callers have to handle null as well as an empty list.
        /// </summary>
        public static List<CNCElement> GetIntersectingMembers(CNCElement analyzedMemeber, List<CNCElement> allMembers, DataClasses.CncType cncExportType, 
            bool includeIntersectionsWithSameDistance = true, bool includeEndToEndOnSameLine = false)
        {
            try
            {
                List<CNCElement> concectedMembers = new List<CNCElement>();
                XYZ startPointw = NordeMex.Geometry.CurveUtils.GetEndPoint(analyzedMemeber.CurveOfInstance, 0);
                XYZ endPointw = NordeMex.Geometry.CurveUtils.GetEndPoint(analyzedMemeber.CurveOfInstance, 1);

                includeEndToEndOnSameLine = true;

                foreach (CNCElement otherMember in allMembers)
                {
                    if (otherMember != null)
                    {
                        if (otherMember.CurveOfInstance != null)
                        {
                            if(otherMember.InstanceElement != null)
                            {
                                // Skips the analyzed member itself by element id. An
                                // analyzedMemeber with a null InstanceElement throws here, which
                                // makes the method return null.
                                if (otherMember.InstanceElement.Id != analyzedMemeber.InstanceElement.Id)
                                {
                                    if (includeEndToEndOnSameLine || IsIntersectionAllowed(otherMember.MemberType, analyzedMemeber.MemberType))
                                    {
                                        XYZ startPointOtherW = NordeMex.Geometry.CurveUtils.GetEndPoint(otherMember.CurveOfInstance, 0);
                                        XYZ endPointOtherW = NordeMex.Geometry.CurveUtils.GetEndPoint(otherMember.CurveOfInstance, 1);
                                        // True when any end of either curve lies on the other
                                        // curve, which separates contacts at an end from crossings
                                        // through both middles.
                                        bool isEndToEndOnSameLineConnection = NordeMex.Geometry.CurveUtils.IsOnCurve(analyzedMemeber.CurveOfInstance, startPointOtherW)
                                                                            || NordeMex.Geometry.CurveUtils.IsOnCurve(analyzedMemeber.CurveOfInstance, endPointOtherW)
                                                                            || NordeMex.Geometry.CurveUtils.IsOnCurve(otherMember.CurveOfInstance, startPointw)
                                                                            || NordeMex.Geometry.CurveUtils.IsOnCurve(otherMember.CurveOfInstance, endPointw);
                                        bool isPointOnStartOrEnd = false;
                                        // When no end lies on the other curve and the other member
                                        // is a plate, the contact is flagged. The flag is stored
                                        // below as IsItersectingMidleWithMiddle.
                                        if (isEndToEndOnSameLineConnection == false && otherMember.MemberType == CNCElementType.Plate)
                                        {
                                            isPointOnStartOrEnd = true;
                                        }


                                        // Members whose curves yield no intersection point are
                                        // left out of the result.
                                        XYZ intersection = NordeMex.Geometry.IntersectionUtils.GetIntersectPointFirst(analyzedMemeber.CurveOfInstance, otherMember.CurveOfInstance);
                                        if (intersection != null)
                                        {
                                            // With includeIntersectionsWithSameDistance false, a
                                            // member meeting within 0.001 of a PointOfInstance
                                            // already collected is skipped, so the first member in
                                            // list order wins that point.
                                            if (includeIntersectionsWithSameDistance == false)
                                                if (concectedMembers.Any(x => x.PointOfInstance.DistanceTo(intersection) < 0.001))
                                                    continue;

                                            // The new element takes the analyzed member's
                                            // ParentElement and the other member's element, type
                                            // and curve, with the intersection as its point and
                                            // CncCommand.NONE as its command.
                                            CNCElement connectedMember = new CNCElement(analyzedMemeber.ParentElement, otherMember.InstanceElement, otherMember.MemberType, otherMember.CurveOfInstance,
                                                                                                                          intersection, DataClasses.CncCommand.NONE, "");

                                            bool isIntersectingEndWithOther = false;
                                            XYZ vectorFromConnection = null;
                                            // Besides the type, GetConnectionType returns through
                                            // out parameters the vector from the connection and
                                            // whether an end meets the other member.
                                            connectedMember.TypeOfConnection = DataClasses.Connections.CncConnectionUtils.GetConnectionType(analyzedMemeber, otherMember, out vectorFromConnection, out isIntersectingEndWithOther, cncExportType, includeEndToEndOnSameLine);
                                            connectedMember.VectorFromConnection = vectorFromConnection;
                                            connectedMember.IsIntersectingEndWithOther = isIntersectingEndWithOther;
                                            connectedMember.IsItersectingMidleWithMiddle = isPointOnStartOrEnd;

                                            // Slope is the GetRealAngle result between the
                                            // analyzed curve's start-to-end vector and the other
                                            // curve's start-to-end vector.
                                            connectedMember.Slope = NordeMex.Geometry.AngleUtils.GetRealAngle(NordeMex.Geometry.VectorUtils.GetVector(startPointw, endPointw), NordeMex.Geometry.VectorUtils.GetVector(startPointOtherW, endPointOtherW));

                                            concectedMembers.Add(connectedMember);
                                        }
                                    }
                                }
                            }                            
                        }                        
                    }
                }
                return concectedMembers;
            }
            catch
            {
            }
            return null;
        }

        public static bool IsIntersectionAllowed(CNCElementType first, CNCElementType second)
        {
            return true;
        }
    }
}
