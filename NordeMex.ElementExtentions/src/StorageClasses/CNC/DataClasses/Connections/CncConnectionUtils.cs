/*
 * Classifies how two CNC framing members meet and returns a CncConnectionType code.
 * GetConnectionType handles studs and plates. It gives one member the stud role and the other the
 * plate role, tests which endpoints lie on the other curve, and picks an end, middle or end-to-end
 * code. IsNotching or IsNotchingStudMiddleWithPlateEnd then chooses between the paired codes
 * ending in N or L. GetConnectionTypeForLogs handles straight log members by comparing their
 * lengthened lines flattened to Z = 0 and the heights of their start points. Both methods return
 * INVALID when no case matches or when any exception is thrown.
 */
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils.StorageClasses;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions.StorageClasses.CNC;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using Autodesk.Revit.DB.Structure;
namespace NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.Connections
{
    public static class CncConnectionUtils
    {
        /// <summary>
        /// The stud role goes to whichever member IsStud, with second winning when both are studs.
        /// The plate role goes to an IsPlate member. vecFromConnection and
        /// isIntersectingEndWithOther stay null and false unless a stud-and-plate case sets them.
        /// Both members are dereferenced before the null check further down, so callers must pass
        /// non-null members.
        /// </summary>
        public static CncConnectionType GetConnectionType(CNCElement first, CNCElement second,
            out XYZ vecFromConnection, out bool isIntersectingEndWithOther, CncType cncExportType,
            bool includeEndToEndOnSameLine = false)
        {
            var collectLenghtenedLine = true; // needed for bottom plateses 
            var cncConnectionType = CncConnectionType.INVALID;
            vecFromConnection = null;
            isIntersectingEndWithOther = false;
            try
            {
                // Ends up true whenever second is a stud, whatever first is. Later branches use it
                // to decide whether isIntersectingEndWithOther is set.
                var isFirstStud = false;
                CNCElement oNearLine = null;
                CNCElement oPlateLine = null;
                if (first.MemberType.IsStud())
                {
                    oNearLine = first;
                }
                else if (first.MemberType.IsPlate())
                {
                    oPlateLine = first;
                }
                // This runs after the check on first, so when both are studs second takes the stud
                // role and the plate role stays null until the vertical check below.
                if (second.MemberType.IsStud())
                {
                    oNearLine = second;
                    isFirstStud = true;
                }
                else if (second.MemberType.IsPlate())
                {
                    oPlateLine = second;
                }
                if (first != null && second != null)
                {
                    // Tests the end-to-end case first. Each curve must have at least one endpoint
                    // of the other lying on it. For example, two collinear lines that share one
                    // endpoint pass this test.
                    if (includeEndToEndOnSameLine)
                    {
                        var endPointCurve01F = first.CurveOfInstance.GetEndPoint(0);
                        var endPointCurve02F = first.CurveOfInstance.GetEndPoint(1);

                        var endPointCurve01S = second.CurveOfInstance.GetEndPoint(0);
                        var endPointCurve02S = second.CurveOfInstance.GetEndPoint(1);

                        var isEndPointCurve01F = CurveUtils.IsOnCurve(first.CurveOfInstance, endPointCurve01S);
                        var isEndPointCurve02F = CurveUtils.IsOnCurve(first.CurveOfInstance, endPointCurve02S);

                        var isEndPointCurve01s = CurveUtils.IsOnCurve(second.CurveOfInstance, endPointCurve01F);
                        var isEndPointCurve02s = CurveUtils.IsOnCurve(second.CurveOfInstance, endPointCurve02F);

                        var isProlonoguesSecond = (isEndPointCurve01s || isEndPointCurve02s);
                        var isProlongoguesFirst = (isEndPointCurve01F || isEndPointCurve02F);

                        var isEndPointOnCurves = (isProlonoguesSecond && isProlongoguesFirst);

                        if (isEndPointOnCurves)
                        {
                            // Parallel in either direction: the code is EESS when first is a stud
                            // and EEPP otherwise, and second's type is not checked.
                            if (VectorUtils.IsVectorsEqualAnySide(VectorUtils.GetVectorOfCurve(first.CurveOfInstance), VectorUtils.GetVectorOfCurve(second.CurveOfInstance)))
                            {
                                if (first.MemberType.IsStud())
                                {
                                    return CncConnectionType.EESS;
                                }
                                return CncConnectionType.EEPP;
                            }

                            // Non-parallel touching plates give PE_PE. Any other non-parallel pair
                            // falls through to the role-based logic below.
                            if (first.MemberType.IsPlate() && second.MemberType.IsPlate())
                            {
                                return CncConnectionType.PE_PE;
                            }
                        }
                    }
                }
                // With two studs, the one whose location line is vertical (parallel to Z either
                // way) takes the stud role, and first wins if both are vertical. If neither is
                // vertical the plate role stays null and the method ends with INVALID.
                if (first != null && second != null && first.MemberType.IsStud() && second.MemberType.IsStud())
                {
                    var isVectorBasisZForFirst = VectorUtils.IsVectorsEqualAnySide(LocationUtils.GetVectorOfElementLocationLine(first.InstanceElement), XYZ.BasisZ);
                    if (isVectorBasisZForFirst)
                    {
                        oNearLine = first;
                        oPlateLine = second;
                    }
                    else
                    {
                        var isVectorBasisZForSecond = VectorUtils.IsVectorsEqualAnySide(LocationUtils.GetVectorOfElementLocationLine(second.InstanceElement), XYZ.BasisZ);
                        if (isVectorBasisZForSecond)
                        {
                            oNearLine = second;
                            oPlateLine = first;
                        }
                    }
                }


                // Both roles must be filled. Otherwise no geometry is tested and INVALID is
                // returned.
                if (oNearLine != null && oPlateLine != null)
                {
                    var lenghthenedLineTargetVector = VectorUtils.GetVectorOfCurve(oPlateLine.CurveOfInstance); // vector of plate !
                    // The plate's lengthening data is collected here, ahead of the Howick branch
                    // that reads its startLenght and endLenght.
                    oPlateLine.CollectLengheningData(collectLenghtenedLine);

                    var nearLineStart = oNearLine.CurveOfInstance.GetEndPoint(0);
                    var nearLineEnd = oNearLine.CurveOfInstance.GetEndPoint(1);

                    var plateLineStart = oPlateLine.CurveOfInstance.GetEndPoint(0);
                    var plateLineEnd = oPlateLine.CurveOfInstance.GetEndPoint(1);

                    // For Howick exports the plate endpoints are pushed outward along the plate.
                    // With a plate from (0,0,0) to (10,0,0), a vector of (1,0,0), startLenght 0.5
                    // and endLenght 0.25, the points become (-0.5,0,0) and (10.25,0,0). Only the
                    // checks against the stud curve use these shifted points.
                    if (cncExportType == CncType.Howick || cncExportType == CncType.HowickMetroll)
                    {
                        plateLineStart = plateLineStart - lenghthenedLineTargetVector * oPlateLine.startLenght;
                        plateLineEnd = plateLineEnd - lenghthenedLineTargetVector.Negate() * oPlateLine.endLenght;
                    }

                    // These two checks test the stud's endpoints against the unshifted plate
                    // curve, using the default tolerance of IsOnCurve.
                    var plateStartIn = CurveUtils.IsOnCurve(oPlateLine.CurveOfInstance, nearLineStart);
                    var plateEndIn = CurveUtils.IsOnCurve(oPlateLine.CurveOfInstance, nearLineEnd);
                    var profileWidth = BeamUtils.GetBeamB(oNearLine.InstanceElement);
                    // The width is clamped so the tolerance never reaches zero. A width of 0.3
                    // gives a tolerance of 0.18, and a width of 0 gives 0.0006.
                    if (profileWidth < 0.001)
                    {
                        profileWidth = 0.001;
                    }

                    var middleMemberCenterStart = CurveUtils.IsOnCurve(oNearLine.CurveOfInstance, plateLineStart, 0.6 * profileWidth);
                    var middleMemberCenterEnd = CurveUtils.IsOnCurve(oNearLine.CurveOfInstance, plateLineEnd, 0.6 * profileWidth);

                    var isOnMainElementEnd = plateStartIn || plateEndIn;
                    var isMiddleElement = middleMemberCenterStart || middleMemberCenterEnd;

                    // The three flags split every pair into exactly one case. Both tests hit gives
                    // the PE codes, exactly one hit gives the PM or SM end codes, and neither
                    // gives a middle-to-middle code.
                    var isOnMainElementEndOnMainElement = isOnMainElementEnd && isMiddleElement;
                    var hasNeitherOnEndOnMainElementAndOnMiddleOne = (!isOnMainElementEnd && !isMiddleElement); //SM_PMN or SM_SMN
                    var hasOnlyOneOfEndOrMiddle = (!isOnMainElementEndOnMainElement && !hasNeitherOnEndOnMainElementAndOnMiddleOne);
                    if (isOnMainElementEndOnMainElement)
                    {
                        // Whichever stud endpoint lies on the plate decides the code: the start
                        // (endpoint 0) gives the SBE codes and the end gives the STE codes, and
                        // the start is tested first. vecFromConnection points from that touching
                        // end toward the stud's other end.
                        if (plateStartIn)
                        {
                            vecFromConnection = VectorUtils.GetVector(nearLineStart, nearLineEnd);
                            if (isFirstStud)
                            {
                                isIntersectingEndWithOther = true;
                            }
                            // The N variant is chosen when the plate's facing points the same way
                            // as the stud runs from the connection, and the L variant otherwise.
                            if (IsNotching(oPlateLine, VectorUtils.GetVector(nearLineStart, nearLineEnd)))
                            {
                                return CncConnectionType.SBE_PEN;
                            }
                            return CncConnectionType.SBE_PEL;
                        }
                        vecFromConnection = VectorUtils.GetVector(nearLineEnd, nearLineStart);
                        if (isFirstStud)
                        {
                            isIntersectingEndWithOther = true;
                        }
                        if (IsNotching(oPlateLine, VectorUtils.GetVector(nearLineEnd, nearLineStart)))
                        {
                            return CncConnectionType.STE_PEN;
                        }
                        return CncConnectionType.STE_PEL;
                    }
                    if (hasOnlyOneOfEndOrMiddle)
                    {
                        // Here a stud end lies on the plate but no plate end lies on the stud,
                        // which gives the PM codes. The start/end and notching rules are the same
                        // as in the PE case above.
                        if (isOnMainElementEnd)
                        {
                            if (plateStartIn)
                            {
                                vecFromConnection = VectorUtils.GetVector(nearLineStart, nearLineEnd);
                                if (isFirstStud)
                                {
                                    isIntersectingEndWithOther = true;
                                }
                                if (IsNotching(oPlateLine, VectorUtils.GetVector(nearLineStart, nearLineEnd)))
                                {
                                    return CncConnectionType.SBE_PMN;
                                }
                                return CncConnectionType.SBE_PML;
                            }
                            vecFromConnection = VectorUtils.GetVector(nearLineEnd, nearLineStart);
                            if (isFirstStud)
                            {
                                isIntersectingEndWithOther = true;
                            }
                            if (IsNotching(oPlateLine, VectorUtils.GetVector(nearLineEnd, nearLineStart)))
                            {
                                return CncConnectionType.STE_PMN;
                            }
                            return CncConnectionType.STE_PML;
                        }
                        // Here only a plate end touches the stud. The vector runs along the
                        // shifted plate away from the touching end: start to end when the start
                        // touches, otherwise end to start.
                        var nearLineBetweenOtherLineVector = VectorUtils.GetVector(plateLineStart, plateLineEnd);
                        if (!middleMemberCenterStart)
                        {
                            nearLineBetweenOtherLineVector = nearLineBetweenOtherLineVector.Negate();
                        }
                        if (middleMemberCenterStart)
                        {
                            // Unlike the branches above, the flag is set when second is not a
                            // stud.
                            if (!isFirstStud)
                            {
                                isIntersectingEndWithOther = true;
                            }
                            vecFromConnection = nearLineBetweenOtherLineVector;
                            if (IsNotchingStudMiddleWithPlateEnd(oPlateLine, oNearLine, nearLineBetweenOtherLineVector))
                            {
                                // The S variants apply when the plate-role member is a stud, which
                                // only happens in the two-stud case. SSE and PSE mean the plate's
                                // start touches, and SEE and PEE mean its end touches.
                                return oPlateLine.MemberType.IsStud() ? CncConnectionType.SM_SSEN : CncConnectionType.SM_PSEN;
                            }
                            return oPlateLine.MemberType.IsStud() ? CncConnectionType.SM_SSEL : CncConnectionType.SM_PSEL;
                        }
                        vecFromConnection = nearLineBetweenOtherLineVector;
                        if (!isFirstStud)
                        {
                            isIntersectingEndWithOther = true;
                        }
                        if (IsNotchingStudMiddleWithPlateEnd(oPlateLine, oNearLine, nearLineBetweenOtherLineVector))
                        {
                            return oPlateLine.MemberType.IsStud() ? CncConnectionType.SM_SEEN : CncConnectionType.SM_PEEN;
                        }
                        return oPlateLine.MemberType.IsStud() ? CncConnectionType.SM_SEEL : CncConnectionType.SM_PEEL;
                    }
                    if (hasNeitherOnEndOnMainElementAndOnMiddleOne)
                    {
                        // No vector or flag is set in this case. Only the plate-role member's type
                        // picks between SM_SMN and SM_PMN.
                        return oPlateLine.MemberType.IsStud() ? CncConnectionType.SM_SMN : CncConnectionType.SM_PMN;
                    }
                }
            }
            catch
            {
            }
            // Reached when no branch returned, including after a swallowed exception. Out values
            // written before such an exception are kept.
            return cncConnectionType;
        }

        /// <summary>
        /// Returns true only for a strictly positive dot product. A facing of (0,1,0) with a vector
        /// of (0,3,0) gives 3 and so true, while a perpendicular vector gives 0 and so false. Any
        /// exception gives false.
        /// </summary>
        private static bool IsNotching(CNCElement plate, XYZ studVectorCommingFromConnection)
        {
            try
            {
                var dotProduct = plate.InstanceElement.FacingOrientation.DotProduct(studVectorCommingFromConnection);

                if (dotProduct > 0)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Compares the stud's facing with the plate vector using IsAlmostEqualTo, so an opposite
        /// direction gives false. Any exception gives false.
        /// </summary>
        private static bool IsNotchingStudMiddleWithPlateEnd(CNCElement plate, CNCElement stud
            , XYZ plateVectorFromConnection)
        {
            try
            {
                if (stud.InstanceElement.FacingOrientation.IsAlmostEqualTo(plateVectorFromConnection))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Both members need non-null curves, and both curves must be Line instances, or the result
        /// is INVALID. intersectingPoint is only written when a type is found, so otherwise it
        /// keeps the caller's value.
        /// </summary>
        public static CncConnectionType GetConnectionTypeForLogs(CNCElement main, CNCElement connected, ref XYZ intersectingPoint)
        {
            var cncConnectionType = CncConnectionType.INVALID;
            if (main != null && main.CurveOfInstance != null && connected != null && connected.CurveOfInstance != null)
            {
                try
                {
                    if (main.CurveOfInstance is Line && connected.CurveOfInstance is Line)
                    {
                        // The endpoints of the unflattened lengthened line are kept for the
                        // heights and for the point that is returned.
                        var startPointMainLenghtened = main.LenghtenedLine.GetEndPoint(0);
                        var endPointMainLenghtened = main.LenghtenedLine.GetEndPoint(1);

                        var mainLenghened = LineUtils.GetHorizontalLineZ0(main.LenghtenedLine);

                        var mainLenghenedStart = mainLenghened.GetEndPoint(0);
                        var mainLenghenedEnd = mainLenghened.GetEndPoint(1);

                        var cloneLenghened = LineUtils.GetHorizontalLineZ0(connected.LenghtenedLine);

                        // The connected member's start height is read from its unflattened
                        // lengthened line, because the flattened copy has Z = 0.
                        var cloneLenghenedStart = connected.LenghtenedLine.GetEndPoint(0);
                        if (LineUtils.IsLinesParallel((main.CurveOfInstance as Line), connected.CurveOfInstance as Line))
                        {
                            // Parallel lines where one flattened line lies on the other (overlap)
                            // stay INVALID.
                            if (!CurveUtils.IsOnCurve(mainLenghened, cloneLenghened) && !CurveUtils.IsOnCurve(cloneLenghened, mainLenghened))
                            {
                                var lineConection = LineUtils.IsConectedOnEnd(mainLenghened, cloneLenghened);
                                switch (lineConection)
                                {
                                    // TopToDown gives LOG_HCT with main's lengthened start point.
                                    // DownToTop gives LOG_HCB with its end point. Any other result
                                    // leaves INVALID and intersectingPoint unchanged.
                                    case LineConection.TopToDown:
                                        cncConnectionType = CncConnectionType.LOG_HCT;
                                        intersectingPoint = lineConection == LineConection.TopToDown
                                            ? startPointMainLenghtened
                                            : endPointMainLenghtened;

                                        break;
                                    case LineConection.DownToTop:
                                        cncConnectionType = CncConnectionType.LOG_HCB;
                                        intersectingPoint = lineConection == LineConection.TopToDown
                                            ? startPointMainLenghtened
                                            : endPointMainLenghtened;

                                        break;
                                }
                            }
                        }
                        else
                        {
                            // First tries the bounded flattened lines, so the point must fall
                            // within both lengthened extents.
                            var lineIntersectionPoint = IntersectionUtils.GetIntersectPointFirst(mainLenghened, cloneLenghened);
                            if (lineIntersectionPoint != null)
                            {
                                // If one of main's flattened endpoints lies on the connected line
                                // the code is an HC code. If the lines cross in their interiors it
                                // is an FC code.
                                if (CurveUtils.IsOnCurve(cloneLenghened, mainLenghenedStart) ||
                                    CurveUtils.IsOnCurve(cloneLenghened, mainLenghenedEnd))
                                {
                                    // A higher main start gives the B code, and an equal or lower
                                    // start gives the T code. For example, main Z 2.0 against
                                    // connected Z 1.5 gives LOG_HCB or LOG_FCB.
                                    if (startPointMainLenghtened.Z > cloneLenghenedStart.Z)
                                    {
                                        cncConnectionType = CncConnectionType.LOG_HCB;
                                    }
                                    else
                                    {
                                        cncConnectionType = CncConnectionType.LOG_HCT;
                                    }
                                }
                                else
                                {
                                    if (startPointMainLenghtened.Z > cloneLenghenedStart.Z)
                                    {
                                        cncConnectionType = CncConnectionType.LOG_FCB;
                                    }
                                    else
                                    {
                                        cncConnectionType = CncConnectionType.LOG_FCT;
                                    }
                                }
                            }
                            else
                            {
                                // If the bounded lines miss each other, the lines are retried as
                                // unbounded. A hit there always gives an HC code, using the same
                                // height rule.
                                mainLenghened = LineUtils.MakeLineUnbound(mainLenghened);
                                cloneLenghened = LineUtils.MakeLineUnbound(cloneLenghened);
                                lineIntersectionPoint = IntersectionUtils.GetIntersectPointFirst(mainLenghened, cloneLenghened);

                                if (lineIntersectionPoint != null)
                                {
                                    if (startPointMainLenghtened.Z > cloneLenghenedStart.Z)
                                    {
                                        cncConnectionType = CncConnectionType.LOG_HCB;
                                    }
                                    else
                                    {
                                        cncConnectionType = CncConnectionType.LOG_HCT;
                                    }
                                }
                            }
                            if (lineIntersectionPoint != null)
                            {
                                // The point found on the flattened lines is projected
                                // perpendicular onto main's 3D lengthened line, which gives back a
                                // height on that member.
                                intersectingPoint = ProjectionUtils.GetPointProjectedPerpendicular(main.LenghtenedLine, lineIntersectionPoint);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return cncConnectionType;
        }
    }
}
