/*
 * Maps a classified CNC connection type to the machining commands for one member, and groups
 * connection types into families through predicate methods. For most types,
 * GetCncCommandsFromConnection works from the type alone and uses isStud to pick between two fixed
 * command sets. Only PE_PE looks at geometry: it finds the touching ends of the two curves and
 * measures the angle between them about a horizontal axis built from LeftDirection. That branch
 * also reads member.ConnectedElements and their TypeOfConnection, so those connections need to be
 * classified first for its nearby end-to-end check to have any effect. The predicates are
 * set-membership tests over CncConnectionType values.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.Connections
{
    public static class CncConnectionTypeUtils
    {
        /// <summary>
        /// Each non-empty list starts with Dimple. The isStud flag, or for PE_PE the geometry,
        /// decides what follows. INVALID and any type not named in the switch give an empty list.
        /// </summary>
        public static List<CncCommand> GetCncCommandsFromConnection(CncConnectionType connection, bool isStud, CNCElement member, CNCElement connectedMember, XYZ LeftDirection)
        {
            List<CncCommand> commands = new List<CncCommand>();
            try
            {
                switch (connection)
                {
                    case CncConnectionType.PE_PE:
                        // Pairs each end-to-end distance with member's end index (0,0,1,1), so the
                        // nearest pair tells which end of member touches connectedMember.
                        List<Tuple<double, int>> distances = new List<Tuple<double, int>>
                        {

                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 0).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0)), 0),
                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 0).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1)), 0),
                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 1).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0)), 1),
                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 1).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1)), 1)
                        };
                        // Example: member (0,0,0)-(10,0,0) and connected (10,0,0)-(10,5,0) give
                        // distances 10, about 11.18, 0 and 5. The smallest, 0, carries index 1, so
                        // member's end 1 is the connecting end.
                        int indentifierFirst = distances.OrderBy(x => x.Item1).First().Item2;

                        XYZ vectorFirst = NordeMex.Geometry.VectorUtils.GetVectorOfCurve(member.CurveOfInstance);
                        // Runs from the connecting end to the opposite one, since (i + 1) % 2 maps
                        // 0 to 1 and 1 to 0. In the example it points from (10,0,0) back toward
                        // (0,0,0).
                        XYZ vectorFirstFromCon = NordeMex.Geometry.VectorUtils.GetVector(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, indentifierFirst), NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, (indentifierFirst + 1) % 2));

                        bool isFirstVectorReversed = false;
                        if (NordeMex.Geometry.VectorUtils.IsVectorsEqual(vectorFirst, vectorFirstFromCon))
                        {
                            isFirstVectorReversed = true;
                        }

                        // Only this plane's Normal is used, as the axis for the angle below. It is
                        // LeftDirection crossed with world Z, so it is perpendicular to Z.
                        Plane LeftDirectionPlane = new Plane(LeftDirection.CrossProduct(XYZ.BasisZ), XYZ.Zero);
                        // The same four distances, now tagged with connectedMember's end index
                        // (0,1,0,1). In the example the zero distance again wins and selects
                        // connected end 0.
                        distances = new List<Tuple<double, int>>
                        {
                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 0).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0)), 0),
                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 0).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1)), 1),
                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 1).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0)), 0),
                            new Tuple<double, int>(NordeMex.Geometry.CurveUtils.GetEndPoint(member.CurveOfInstance, 1).DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1)), 1)
                        };

                        // Ties between equal distances go to the earlier entry, since OrderBy
                        // keeps input order for equal keys.
                        int indentifierSecond = distances.OrderBy(x => x.Item1).First().Item2;
                        XYZ vectorSecond = NordeMex.Geometry.VectorUtils.GetVectorOfCurve(connectedMember.CurveOfInstance);
                        XYZ vectorSecondFromCon = NordeMex.Geometry.VectorUtils.GetVector(NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, indentifierSecond), NordeMex.Geometry.CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, (indentifierSecond + 1) % 2));
                        // When the curve's own direction matches the direction away from the
                        // connection, it is negated, so vectorSecond is turned around relative to
                        // the curve. In the example the curve (10,0,0)-(10,5,0) starts at the
                        // connection and gets reversed.
                        if (NordeMex.Geometry.VectorUtils.IsVectorsEqual(vectorSecond, vectorSecondFromCon))
                        {
                            //invert vector
                            vectorSecond = vectorSecond.Negate();
                        }

                        // GetMinAngle between the member direction and the same vector with Z set
                        // to 0. It is compared with secondMin further down to choose the second
                        // command.
                        double min = NordeMex.Geometry.AngleUtils.GetMinAngle(vectorFirst, NordeMex.Geometry.PointUtils.GetXYZWithZ(vectorFirst, 0));


                        XYZ firstCross = vectorFirst.CrossProduct(vectorSecond).Normalize();
                        firstCross= vectorFirstFromCon.CrossProduct(vectorSecondFromCon).Negate().Normalize();

                        double angleFirst = 0;
                        if (isFirstVectorReversed)
                            angleFirst = vectorFirstFromCon.AngleOnPlaneTo(vectorSecondFromCon, firstCross);
                        else
                            angleFirst = vectorSecondFromCon.AngleOnPlaneTo(vectorFirstFromCon, firstCross);


                        // The sign of LeftDirection against the member's from-connection vector
                        // decides which vector is measured to which about the plane normal.
                        // AngleOnPlaneTo gives a value from 0 up to 2π.
                        if (LeftDirection.DotProduct(vectorFirstFromCon) > 0)
                            angleFirst = vectorFirstFromCon.AngleOnPlaneTo(vectorSecondFromCon, LeftDirectionPlane.Normal);
                        else
                            angleFirst = vectorSecondFromCon.AngleOnPlaneTo(vectorFirstFromCon, LeftDirectionPlane.Normal);


                        double secondMin = NordeMex.Geometry.AngleUtils.GetMinAngle(vectorSecond, NordeMex.Geometry.PointUtils.GetXYZWithZ(vectorSecond, 0));


                        // Angles below π take the dimple branch. For example, π/2 gives true and
                        // 3π/2 gives false.
                        bool isDimple = angleFirst < Math.PI; //<180;
                        bool hasOtherEndConnections = false;
                        // Only a member with more than one connection is checked. It looks for
                        // stud connections within 0.06 of connectedMember's point, and if any of
                        // them is end-to-end, the second command is Lip_Cut whatever the angles
                        // are.
                        if (member.ConnectedElements.Count > 1)
                        {
                            List<CNCElement> studConections = member.ConnectedElements.FindAll(x => NordeMex.ElementUtils.StorageClasses.CNCElementTypeUtils.IsStud(x.MemberType));

                            if (studConections.Count > 0)
                            {
                                studConections = studConections.FindAll(x => x.PointOfInstance.DistanceTo(connectedMember.PointOfInstance) < 0.06).ToList();
                                hasOtherEndConnections = studConections.Any(x => IsEndToEndConnection(x.TypeOfConnection));
                            }
                        }

                        // PE_PE yields two commands: this Dimple plus one chosen by the branches
                        // below.
                        commands.Add(CncCommand.Dimple);
                        if (isDimple)
                        {
                            if (!hasOtherEndConnections)
                            {
                                // If member's angle to the horizontal is smaller than the
                                // connected member's, the result is Notch; otherwise it is Swage.
                                if (min < secondMin)
                                {
                                    commands.Add(CncCommand.Notch);
                                }
                                else
                                {
                                    commands.Add(CncCommand.Swage);
                                }
                            }
                            else
                            {
                                commands.Add(CncCommand.Lip_Cut);
                            }
                        }
                        else
                        {
                            if (!hasOtherEndConnections)
                            {
                                // Outside the dimple range, the smaller member angle gives Lip_Cut
                                // where the dimple branch gave Notch, and Swage otherwise.
                                if (min < secondMin)
                                {
                                    commands.Add(CncCommand.Lip_Cut);
                                }
                                else
                                {
                                    commands.Add(CncCommand.Swage);
                                }
                            }
                            else
                            {
                                commands.Add(CncCommand.Lip_Cut);
                            }
                        }
                        break;
                    // Both same-line end-to-end types need only a Dimple, regardless of isStud.
                    case CncConnectionType.EESS:
                    case CncConnectionType.EEPP:
                        commands.Add(CncCommand.Dimple);
                        break;

                    // In every SBE_ and STE_ case below, a stud gets Dimple, Swage and End_Truss.
                    // Otherwise, types ending in L add Lip_Cut and types ending in N add Notch
                    // after Dimple.
                    case CncConnectionType.SBE_PEL:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                        }
                        break;
                    case CncConnectionType.SBE_PEN:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Notch);
                        }
                        break;
                    case CncConnectionType.STE_PEL:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                        }
                        break;
                    case CncConnectionType.STE_PEN:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Notch);
                        }
                        break;
                    case CncConnectionType.SBE_PML:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                        }
                        break;
                    case CncConnectionType.SBE_PMN:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Notch);
                        }
                        break;
                    case CncConnectionType.STE_PML:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                        }
                        break;
                    case CncConnectionType.STE_PMN:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                            commands.Add(CncCommand.End_Truss);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Notch);
                        }
                        break;
                    // For the SM_ start and end types, a stud gets Dimple and Swage. Anything else
                    // gets Dimple, Lip_Cut, Notch and End_Truss, whether the type ends in L or N.
                    case CncConnectionType.SM_PSEL:
                    case CncConnectionType.SM_SSEL:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);

                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                            commands.Add(CncCommand.Notch);
                            commands.Add(CncCommand.End_Truss);
                        }

                        break;
                    case CncConnectionType.SM_PSEN:
                    case CncConnectionType.SM_SSEN:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                            commands.Add(CncCommand.Notch);
                            commands.Add(CncCommand.End_Truss);
                        }
                        break;
                    case CncConnectionType.SM_PEEL:
                    case CncConnectionType.SM_SEEL:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                            commands.Add(CncCommand.Notch);
                            commands.Add(CncCommand.End_Truss);
                        }
                        break;
                    case CncConnectionType.SM_PEEN:
                    case CncConnectionType.SM_SEEN:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                            commands.Add(CncCommand.Notch);
                            commands.Add(CncCommand.End_Truss);
                        }
                        break;
                    // The SM_ middle types match the start and end cases above, except that the
                    // non-stud list stops before End_Truss.
                    case CncConnectionType.SM_PML:
                    case CncConnectionType.SM_SML:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                            commands.Add(CncCommand.Notch);
                        }
                        break;
                    case CncConnectionType.SM_PMN:
                    case CncConnectionType.SM_SMN:
                        if (isStud)
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Swage);
                        }
                        else
                        {
                            commands.Add(CncCommand.Dimple);
                            commands.Add(CncCommand.Lip_Cut);
                            commands.Add(CncCommand.Notch);
                        }
                        break;

                    // INVALID adds nothing, so the caller receives an empty list.
                    case CncConnectionType.INVALID:

                        break;
                }
            }
            catch
            {

            }
            // If something throws partway, whatever was added before the throw is returned; in the
            // PE_PE branch this is usually nothing, because its commands are added only after the
            // geometry work.
            return commands;
        }


        /// <summary>
        /// Covers the SBE_/STE_ end types, PE_PE, and, through IsEndToEndOnSameLineConnection, EEPP
        /// and EESS. The PE_PE branch above calls it on nearby stud connections.
        /// </summary>
        public static bool IsEndToEndConnection(CncConnectionType connection)
        {
            try
            {
                if (
                    connection == CncConnectionType.SBE_PEL ||
                    connection == CncConnectionType.SBE_PEN ||
                    connection == CncConnectionType.STE_PEL ||
                    connection == CncConnectionType.STE_PEN ||
                    IsEndToEndOnSameLineConnection(connection) ||
                    connection == CncConnectionType.PE_PE

                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// True only for the six SM_S types, the stud counterparts of the SM_P ones.
        /// </summary>
        public static bool IsStudWithStudConnection(CncConnectionType connection)
        {
            try
            {
                if (
                    connection == CncConnectionType.SM_SSEL ||
                    connection == CncConnectionType.SM_SSEN ||
                    connection == CncConnectionType.SM_SEEL ||
                    connection == CncConnectionType.SM_SEEN ||
                    connection == CncConnectionType.SM_SML ||
                    connection == CncConnectionType.SM_SMN
                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// True only for EEPP and EESS, the two types that map to a lone Dimple above.
        /// </summary>
        public static bool IsEndToEndOnSameLineConnection(CncConnectionType connection)
        {
            try
            {
                if (
                    connection == CncConnectionType.EEPP ||
                    connection == CncConnectionType.EESS
                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The four SBE_/STE_ middle types plus the eight SM_ start and end types. The SM_ middle
        /// types are not included.
        /// </summary>
        internal static bool IsEndPointToMiddleConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (
                    cncConnectionType == CncConnectionType.SBE_PML ||
                    cncConnectionType == CncConnectionType.SBE_PMN ||
                    cncConnectionType == CncConnectionType.STE_PML ||
                    cncConnectionType == CncConnectionType.STE_PMN ||
                    cncConnectionType == CncConnectionType.SM_PSEL ||
                    cncConnectionType == CncConnectionType.SM_PSEN ||
                    cncConnectionType == CncConnectionType.SM_PEEL ||
                    cncConnectionType == CncConnectionType.SM_PEEN ||
                    cncConnectionType == CncConnectionType.SM_SSEL ||
                    cncConnectionType == CncConnectionType.SM_SSEN ||
                    cncConnectionType == CncConnectionType.SM_SEEL ||
                    cncConnectionType == CncConnectionType.SM_SEEN
                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The four SM_ start and end types ending in L, for both the P and S variants.
        /// </summary>
        internal static bool IsPlateSwageConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (
                     cncConnectionType == CncConnectionType.SM_PEEL ||
                     cncConnectionType == CncConnectionType.SM_PSEL ||
                     cncConnectionType == CncConnectionType.SM_SEEL ||
                     cncConnectionType == CncConnectionType.SM_SSEL
                     )
                    return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The four SBE_/STE_ middle types plus the four SM_S start and end types.
        /// </summary>
        internal static bool IsStudStartEndSwageConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (
                    cncConnectionType == CncConnectionType.SBE_PML ||
                    cncConnectionType == CncConnectionType.SBE_PMN ||
                    cncConnectionType == CncConnectionType.STE_PML ||
                    cncConnectionType == CncConnectionType.STE_PMN
                    ||
                    cncConnectionType == CncConnectionType.SM_SSEL ||
                    cncConnectionType == CncConnectionType.SM_SSEN ||
                    cncConnectionType == CncConnectionType.SM_SEEL ||
                    cncConnectionType == CncConnectionType.SM_SEEN
                    
                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Tests the same eight SM_ start and end types as IsPlateLipCutStartendConnection and
        /// IsPlateEndToMiddleConnection, so the three agree on every value.
        /// </summary>
        internal static bool IsPlateStartNotchConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (
                    cncConnectionType ==  CncConnectionType.SM_PSEL ||
                    cncConnectionType == CncConnectionType.SM_PSEN ||
                    cncConnectionType == CncConnectionType.SM_PEEL ||
                    cncConnectionType == CncConnectionType.SM_PEEN ||
                    cncConnectionType == CncConnectionType.SM_SSEL ||
                    cncConnectionType == CncConnectionType.SM_SSEN ||
                    cncConnectionType == CncConnectionType.SM_SEEL ||
                    cncConnectionType == CncConnectionType.SM_SEEN
                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }
        public static bool IsPlateLipCutStartendConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (
                    cncConnectionType == CncConnectionType.SM_PSEL ||
                    cncConnectionType == CncConnectionType.SM_PSEN ||
                    cncConnectionType == CncConnectionType.SM_PEEL ||
                    cncConnectionType == CncConnectionType.SM_PEEN ||
                    cncConnectionType == CncConnectionType.SM_SSEL ||
                    cncConnectionType == CncConnectionType.SM_SSEN ||
                    cncConnectionType == CncConnectionType.SM_SEEL ||
                    cncConnectionType == CncConnectionType.SM_SEEN
                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Only the four SM_ middle types. Together with the eight start and end types, they make
        /// up the whole SM_ family used in this class.
        /// </summary>
        public static bool IsMiddleToMiddleConnection(CncConnectionType connection)
        {
            try
            {
                if (
                    connection == CncConnectionType.SM_PML ||
                    connection == CncConnectionType.SM_PMN ||
                    connection == CncConnectionType.SM_SML ||
                    connection == CncConnectionType.SM_SMN
                    )
                    return true;
            }
            catch
            {
            }
            return false;
        }

        internal static bool IsPlateEndToMiddleConnection(CncConnectionType cncConnectionType)
        {
            try
            {
                if (cncConnectionType == CncConnectionType.SM_PSEL ||
                   cncConnectionType == CncConnectionType.SM_PSEN ||
                   cncConnectionType == CncConnectionType.SM_PEEL ||
                   cncConnectionType == CncConnectionType.SM_PEEN ||
                   cncConnectionType == CncConnectionType.SM_SSEL ||
                   cncConnectionType == CncConnectionType.SM_SSEN ||
                   cncConnectionType == CncConnectionType.SM_SEEL ||
                   cncConnectionType == CncConnectionType.SM_SEEN)
                    return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
