/*
 * Adjusts family instances placed against a related host element and prepares the points and
 * geometry they are placed on. Curve helpers align Start/End justification and the start/end
 * extension option with the curve's plan direction, then add or strip the computed end points in a
 * point list. Instance helpers rotate an instance onto the host line, flip its work plane, negate
 * its deck slope after a flip and read its angle parameters. Further steps snap points onto planar
 * host faces, take width and height vectors from rectangular ducts and cable trays, copy matching
 * parameters and slope, and cut the host with the instance. Nearly every method swallows its
 * exceptions, so a failing step leaves its inputs as they were instead of aborting the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using FenveRex.Extentions.MEP.Common;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using FenveRex.UnitUtilities;

namespace FenveRex.Extentions.InsertElements.InsertElements
{
    /// <summary>
    /// Base for insert rules: derived rules call its protected and static members in their own
    /// placement flow, and the members that change elements or parameters must run inside an open
    /// Revit transaction, as any model change does.
    /// </summary>
    public class ElementInserRules
    {
        public bool Modless;

        public DataTable _relatedElements1;
        public UIApplication _uiApp;
        protected bool _relatedElementsParametersChanged;

        #region FlipCurveElementBySlope :
        /// <summary>
        /// Makes Start/End justification follow the curve's plan direction. A curve running toward
        /// negative X, or toward negative Y when its X is constant, counts as reversed:
        /// justification becomes End and the extension option is swapped; otherwise it becomes
        /// Start. Example: start (5,0,0), end (0,0,0), Start justification and optSE Start give End
        /// and End. A vertical curve, whose ends share X and Y within 0.001, is left unchanged.
        /// </summary>
        protected void CorrectJustification(Curve oCurve, ref Justification _justification, ref SEExtensionOption optSE)
        {
            try
            {
                XYZ startPoint = CurveUtils.GetEndPoint(oCurve, 0);
                XYZ endPoint = CurveUtils.GetEndPoint(oCurve, 1);

                if (Math.Abs(startPoint.X - endPoint.X) < 0.001 &&
                    Math.Abs(startPoint.Y - endPoint.Y) < 0.001)
                { }
                else if (_justification == Justification.End || _justification == Justification.Start)
                {
                    if (Math.Abs(startPoint.X - endPoint.X) < 0.001)
                    {
                        if (startPoint.Y > endPoint.Y)
                        {
                            _justification = Justification.End;
                            // Reversing the justification also reverses which end the extension
                            // option names, so both change together.
                            ChangeSEExtensionOption(ref optSE);
                        }
                        else
                        {
                            _justification = Justification.Start;
                        }
                    }
                    else if (startPoint.X > endPoint.X)
                    {
                        _justification = Justification.End;
                        ChangeSEExtensionOption(ref optSE);
                    }
                    else
                    {
                        _justification = Justification.Start;
                    }
                }
                else
                {
                    // Any other justification keeps its value; for a reversed curve only the
                    // extension side is mirrored.
                    if (Math.Abs(startPoint.X - endPoint.X) < 0.001)
                    {
                        if (startPoint.Y > endPoint.Y)
                        {
                            ChangeSEExtensionOption(ref optSE);
                        }
                    }
                    else if (startPoint.X > endPoint.X)
                    {
                        ChangeSEExtensionOption(ref optSE);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the ref values keep whatever was assigned before the
                // failure.
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        //ChangeSEExtensionOption
        private void ChangeSEExtensionOption(ref SEExtensionOption optSE)
        {
            try
            {
                // Swaps Start and End; Both and None pass through unchanged because they name both
                // ends or neither.
                if (optSE == SEExtensionOption.Start)
                {
                    optSE = SEExtensionOption.End;
                }
                else if (optSE == SEExtensionOption.End)
                {
                    optSE = SEExtensionOption.Start;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        //Remove and add start or end points if it is needed.
        protected void CorrectEndPoints(ref List<XYZ> points, XYZ startCalculatedPoint
            , XYZ endCalculatedPoint, SEExtensionOption opt)
        {
            // Makes the list hold the computed end points that opt asks for. Start or Both adds
            // startCalculatedPoint when no point lies within 0.001 of it, while None or End
            // removes every point that close. The end point follows the same rule, keyed on End or
            // Both. Matching by distance rather than equality stops near-duplicates from being
            // added.
            try
            {
                // Each pass queries again because the list may have changed; the loop ends once
                // nothing is left to remove or the option keeps this end.
                while (true)
                {
                    List<XYZ> pp = points.Where(item => item.DistanceTo(startCalculatedPoint) < 0.001).ToList();
                    if (opt == SEExtensionOption.Start || opt == SEExtensionOption.Both)
                    {
                        if (pp.Count == 0)
                        {
                            points.Add(startCalculatedPoint);
                        }
                    }

                    if (pp.Count > 0 && (opt == SEExtensionOption.None || opt == SEExtensionOption.End))
                    {
                        foreach (var xyz in pp)
                        {
                            points.Remove(xyz);
                            // Removes one match per pass, and the outer loop repeats the search
                            // until no match remains.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // Mirrors the start loop for the end point: End or Both keep it, None or Start
                // strip it.
                while (true)
                {
                    List<XYZ> pp1 = points.Where(item => item.DistanceTo(endCalculatedPoint) < 0.001).ToList();
                    if (opt == SEExtensionOption.End || opt == SEExtensionOption.Both)
                    {
                        if (pp1.Count == 0)
                        {
                            points.Add(endCalculatedPoint);
                        }
                    }

                    if (pp1.Count > 0 && (opt == SEExtensionOption.None || opt == SEExtensionOption.Start))
                    {
                        foreach (var xyz in pp1)
                        {
                            points.Remove(xyz);
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region RotationFamilyInstance
        //RotationFamilyInstance
        protected void RotateFamilyInstance(Element relatedElement, FamilyInstance familyInstance, bool proceedFamilyRotated)
        {
            try
            {
                if (familyInstance != null)
                {
                    // Only straight hosts are handled; an arc or a non-curve location gives null
                    // and the instance is left unrotated.
                    var lineRelated = LocationUtils.GetLocationCurveCurve(relatedElement) as Line;
                    if (lineRelated != null)
                    {
                        XYZ relatedVector = VectorUtils.GetVectorOfCurveByXY(lineRelated);
                        XYZ familyVector = VectorUtils.GetFamilyInstanceCrossProduct(familyInstance);

                        // AngleOnPlaneTo gives the angle in [0, 2π) from the host's plan direction
                        // to the instance's hand orientation, measured about familyVector.
                        // Example: host along X, hand along Y and familyVector +Z give π/2.
                        var familyRotation = relatedVector.AngleOnPlaneTo(familyInstance.HandOrientation
                             , familyVector);

                        //Work with item FamilyRotated
                        //If FamilyRotated will be zero rotation will work
                        try
                        {
                            // FamilyRotated, read in radians, is subtracted so that after rotation
                            // the hand ends up turned by that angle from the host direction; with
                            // 0 or a missing parameter the hand is brought onto the host
                            // direction.
                            if (proceedFamilyRotated)
                            {
                                bool byType = false;
                                Parameter parameter = ParameterUtils.GetParameter_InstanceOrType(familyInstance
                                    , HangersManager.FamilyRotated_ParameterName, ref byType);
                                if (parameter != null && parameter.StorageType == StorageType.Double
                                     && parameter.Definition.ParameterType == ParameterType.Angle)
                                {
                                    familyRotation -= parameter.AsDouble();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        var rotationDegrees = MyUnit.CovertFromAPI(DisplayUnitType.DUT_DECIMAL_DEGREES
                            , familyRotation);
                        // Rotations under 0.001 rad are skipped. The axis passes through the
                        // location point along -familyVector, so a positive angle turns the hand
                        // back toward the host: in the example above, π/2 about -Z moves the hand
                        // from Y onto X.
                        if (Math.Abs(familyRotation) > 0.001)
                        {
                            var zAxis = familyVector * -1;
                            XYZ fPoint = LocationUtils.GetLocationPointPoint(familyInstance);
                            Line axis = LineUtils.NewLineUnbound(fPoint, zAxis);

                            TransformationUtils.RotateElement(familyInstance, axis, familyRotation, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        //RotationFamilyInstance end.
        #endregion

        //FlipWorkPlane
        #region FlipWorkPlane
        protected void FlipFamilyInstanceWorkPlane(Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null)
                {
                    // Flips only when the family allows it and its flip parameter is Yes. The
                    // property is set to true rather than toggled, so an instance that is already
                    // flipped stays flipped.
                    if (familyInstance.CanFlipWorkPlane)
                    {
                        if (IsFlipWorkPlaneNeeded(familyInstance))
                        {
                            familyInstance.IsWorkPlaneFlipped = true;
                        }
                    }
                }
            }
            catch
            {}
        }

        //IsFlipWorkPlaneNeeded
        private bool IsFlipWorkPlaneNeeded(FamilyInstance familyInstance)
        {
            try
            {
                var byType = false;
                // The flag is looked up on the instance or its type and counts only as a Yes/No
                // integer equal to 1; any other type, any other value or an error means no flip.
                Parameter parameter = ParameterUtils.GetParameter_InstanceOrType(familyInstance
                    , HangersManager.FlipWorkPlaneParameterName, ref byType);
                if (parameter != null && parameter.StorageType == StorageType.Integer
                     && parameter.Definition.ParameterType == ParameterType.YesNo)
                {
                    if (parameter.AsInteger() == 1)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Negates the DeckSlope value in place, so 0.02 becomes -0.02; calling it twice restores
        /// the original, and a missing parameter leaves the instance untouched.
        /// </summary>
        public static void AfterFlip(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null)
                {
                    Parameter p = ParameterUtils.GetParameter(familyInstance, HangersManager.DeckSlope_ParameterName);
                    if (p != null)
                    {
                        double val = p.AsDouble();
                        val = -val;
                        p.Set(val);
                    }
                }
            }
            catch
            {
            }
        }

        //IsConnectionRotatedPlus.
        private bool isConnectionRotatedPlus(FamilyInstance familyInstance)
        {
            // Returns false only for a negative ConnectionRotated angle; a missing, mistyped or
            // unreadable parameter counts as positive.
            try
            {
                bool byType = false;
                Parameter parameter = ParameterUtils.GetParameter_InstanceOrType(familyInstance
                    , HangersManager.ConnectionRotated_ParameterName, ref byType);
                if (parameter != null && parameter.StorageType == StorageType.Double
                     && parameter.Definition.ParameterType == ParameterType.Angle)
                {
                    var connectionRotation = parameter.AsDouble();
                    if (connectionRotation < 0)
                    {
                        return false;
                    }
                }
            }
            catch
            { }

            return true;
        }

        //FlipWorkPlane end.
        #endregion

        //FlipFamilyInstanceFacingOrHand
        #region FlipFamilyInstanceFacingOrHand
        private void GetLeftRightDirection(FamilyInstance familyInstance, double angleFound, bool flipFacing
            , out XYZ leftDirection, out XYZ rightDirection)
        {
            // The outputs start as zero vectors so they are defined even when reading the
            // orientation fails.
            leftDirection = XYZ.Zero;
            rightDirection = XYZ.Zero;
            try
            {
                // The axis is chosen by flipFacing and its sign by the current flip state, so left
                // and right swap when the instance is flipped. Example: flipFacing false and
                // HandFlipped false give left = -Hand and right = Hand.
                bool isFlipped = IsFlipped(familyInstance, flipFacing);
                if (flipFacing)
                {
                    if (isFlipped)
                    {
                        leftDirection = familyInstance.FacingOrientation.Negate();
                        rightDirection = familyInstance.FacingOrientation;
                    }
                    else
                    {
                        leftDirection = familyInstance.FacingOrientation;
                        rightDirection = familyInstance.FacingOrientation.Negate();
                    }
                }
                else
                {
                    if (isFlipped)
                    {
                        leftDirection = familyInstance.HandOrientation;
                        rightDirection = familyInstance.HandOrientation.Negate();
                    }
                    else
                    {
                        leftDirection = familyInstance.HandOrientation.Negate();
                        rightDirection = familyInstance.HandOrientation;
                    }
                }
            }
            catch
            { }
        }

        //IsFlipped
        private bool IsFlipped(FamilyInstance familyInstance, bool flipFacing)
        {
            try
            {
                // Reads the flip state of the same axis that GetLeftRightDirection uses; a read
                // failure returns false.
                if (flipFacing)
                {
                    return familyInstance.FacingFlipped;
                }
                else
                {
                    return familyInstance.HandFlipped;
                }
            }
            catch
            { }

            return false;
        }

        //GetConectionRotatedAngle
        public static double GetConectionRotatedAngle(FamilyInstance familyInstance)
        {
            // Returns ConnectionRotated in internal angle units (radians), or 0 when it is missing
            // or not an angle. This method has no try block, so exceptions from the lookup reach
            // the caller.
            double res = 0;
            bool byType = false;
            Parameter parameter = ParameterUtils.GetParameter_InstanceOrType(familyInstance
                , HangersManager.ConnectionRotated_ParameterName, ref byType);
            if (parameter != null && parameter.StorageType == StorageType.Double
                     && parameter.Definition.ParameterType == ParameterType.Angle)
            {
                res = parameter.AsDouble();
            }

            return res;
        }

        //FlipFacingOrHand
        public static bool FlipFacingOrHand(FamilyInstance familyInstance)
        {
            // Returns true when FamilyRotated is missing, is not an angle, or equals zero within
            // DoubleUtilities' tolerance, and false for any nonzero rotation.
            bool isCompare = true;
            bool byType = false;
            Parameter parameter = ParameterUtils.GetParameter_InstanceOrType(familyInstance
                , HangersManager.FamilyRotated_ParameterName, ref byType);
            if (parameter != null && parameter.StorageType == StorageType.Double
                 && parameter.Definition.ParameterType == ParameterType.Angle)
            {
                double thisAngle = parameter.AsDouble();
                if (!DoubleUtilities.IsDoublesEqual(thisAngle, 0))
                {
                    isCompare = false;
                }
            }

            return isCompare;
        }

        //FlipFacingOrHand end.
        #endregion

        #region CorrectOffsetVectorForTruss
        protected XYZ GetLineVector(Curve curve, XYZ point)
        {
            try
            {
                // For a sloped or vertical curve, crossing its direction with Z gives a horizontal
                // normal, and crossing again gives a vector perpendicular to the curve in its
                // vertical plane. Example: direction (1,0,1) gives (0,-1,0), then (1,0,-1). A
                // horizontal curve returns null.
                if (!CurveUtils.IsHorizontal(curve))
                {
                    var vectorLine = VectorUtils.GetVectorOfCurve(curve);
                    var vPr1 = VectorUtils.GetCrossProduct(vectorLine, XYZ.BasisZ);
                    var vPr2 = VectorUtils.GetCrossProduct(vectorLine, vPr1);

                    return vPr2;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        protected XYZ CorrectPoint(XYZ point, Element element, XYZ vectorOffset
            , double offset, XYZ lineVector, bool top)
        {
            // The input point is returned unchanged whenever no planar hit is found or anything
            // throws.
            XYZ result = point;
            try
            {
                Document doc = element.Document;

                // Horizontal host curves get a null vector from GetLineVector, so the search line
                // defaults to vertical.
                if (lineVector == null)
                {
                    lineVector = new XYZ(0, 0, 1);
                }

                // The point is shifted by offset along vectorOffset before an unbound line is cast
                // through it, so hits on both sides of the origin count and the sign of lineVector
                // does not matter.
                XYZ origin = point + vectorOffset *  offset;
                Line lineUp = LineUtils.NewLineUnbound(origin, lineVector);

                List<PointAndElement> pointsOnGirderUp = null;
                // Searches first with the flag set to true, and repeats with false only when the
                // first search finds nothing.
                PointAndElement.FindIntersectionsMethod(lineUp, element, ref pointsOnGirderUp, true);

                if (pointsOnGirderUp.Count == 0)
                {
                    PointAndElement.FindIntersectionsMethod(lineUp, element, ref pointsOnGirderUp, false);
                }

                // Hits are ordered by Z: the lowest is used by default and the highest when top is
                // set. Example: hits at Z 10 and 12 give 12 for top and 10 otherwise.
                var allSortedPoints = pointsOnGirderUp.Select(item => new { item = item, z = item.Point.Z })
                    .OrderBy(a => a.z).Select(a => new { item = a.item, z = a.z }).ToList();

                var orderedByZPoint = allSortedPoints.FirstOrDefault();
                if (orderedByZPoint != null)
                {
                    var chosenPoint = orderedByZPoint.item;

                    if (top)
                    {
                        chosenPoint = allSortedPoints.Last().item;
                    }

                    // A hit is used only when it lies on a planar face. A hit on a curved face
                    // returns the original point; the next hit is not tried.
                    var pf = chosenPoint.AdditionalData as PlanarFace;
                    if (pf != null)
                    {
                        return chosenPoint.Point;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return result;
        }

        //CorrectHeightAndOffsetVectorsForMEPCurves
        protected void CorrectHeightAndOffsetVectorsForMEPCurves(Element element
            , ref XYZ heightVector, ref XYZ offsetVector)
        {
            try
            {
                // Only rectangular ducts and cable trays replace the vectors; for any other
                // element the ref arguments keep the caller's values.
                if (element != null && element is MEPCurve)
                {
                    var mep = element as MEPCurve;
                    if (mep != null && IfToGetWHFromConnectors(mep))
                    {
                        MepCurveWHVectors mepCurveWHVectors = MepCurveWHVectors
                            .GetMepCurveWHVectorsByPositiveDirection(mep);
                        heightVector = mepCurveWHVectors.HeigthVector;
                        offsetVector = mepCurveWHVectors.WidthVector;
                    }
                }
            }
            catch
            {
            }
        }

        //GetWHFromConnectors
        protected MepCurveWHVectors GetWHFromConnectors(Element element)
        {
            // Uses the same test as CorrectHeightAndOffsetVectorsForMEPCurves but returns the
            // vector pair, or null when the element does not qualify or the lookup fails.
            try
            {
                if (element != null && element is MEPCurve)
                {
                    var mep = element as MEPCurve;
                    if (mep != null && IfToGetWHFromConnectors(mep))
                    {
                        MepCurveWHVectors mepCurveWHVectors = MepCurveWHVectors
                            .GetMepCurveWHVectorsByPositiveDirection(mep);
                        return mepCurveWHVectors;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        public static bool IfToGetWHFromConnectors(MEPCurve mepCurve)
        {
            try
            {
                if (mepCurve != null)
                {
                    // Round or oval ducts, pipes, conduits and any other MEP curve return false,
                    // as does any failure to read the connector shape.
                    if (mepCurve is Duct)
                    {
                        var shap = ConnectorUtils.GetShape(mepCurve);
                        if (shap == ConnectorProfileType.Rectangular)
                        {
                            return true;
                        }
                    }

                    if (mepCurve is CableTray)
                    {
                        return true;
                    }
                }
            }
            catch
            { }

            return false;
        }

        //CorrectHeightAndOffsetVectorsForMEPCurves end.
        #endregion

        #region CopyParametersFromConnects
        public static void CopyParametersFromConnectsToInsertedElement(Element connectTo, Element insertedElement,  BuiltInParameterGroup pg)
        {
            try
            {
                // Only parameters of the inserted element in group pg are considered, and each is
                // matched by name on connectTo's instance or type. A pair goes to
                // SetParameterValue only when both the parameter type and the storage type agree,
                // so mismatched definitions are skipped rather than converted.
                List<Parameter> allParameters = new List<Parameter>();
                foreach (Parameter p in ParameterUtils.ParametersSet(insertedElement))
                {
                    if (p != null && p.Definition != null && p.Definition.ParameterGroup == pg)
                    {
                        allParameters.Add(p);
                    }
                }

                bool instance = false;
                foreach (Parameter incomingParameter in allParameters)
                {
                    Parameter fondedParameter = ParameterUtils.GetParameter_InstanceOrType(connectTo
                        , incomingParameter.Definition.Name, ref instance);
                    if (fondedParameter != null && fondedParameter.Definition != null
                        && fondedParameter.Definition.ParameterType == incomingParameter.Definition.ParameterType
                        && incomingParameter.StorageType == fondedParameter.StorageType)
                    {
                        ParameterUtils.SetParameterValue(fondedParameter, incomingParameter);
                    }
                }

                // Regenerates once, after all values are written, so dependent geometry reflects
                // them; an exception partway through silently skips the remaining parameters and
                // the regeneration.
                DocumentRefreshUtils.RegenerateDocument(insertedElement.Document);
            }
            catch
            {
            }
        }
        #endregion

        #region SetSlopeToHanger
        public static void CopySlopeFromHost(FamilyInstance hanger
            , Element relatedElement, Curve oCurve)
        {
            try
            {
                // Writes the same value twice, under the localized label of the built-in slope
                // parameter and under the literal name Slope, so a family using either name
                // receives it; relatedElement is only null-checked.
                if (hanger != null && relatedElement != null && oCurve != null)
                {
                    string LabledParameter = LabelUtils.GetLabelFor(BuiltInParameter.RBS_ADSK_PARAM_SLOPE_VALUE);
                    string parameterName = "Slope";

                    var slope = CalculateSlopeInPercents(oCurve);

                    ParameterUtils.SetParameterValue(hanger, LabledParameter, slope);
                    ParameterUtils.SetParameterValue(hanger, parameterName, slope);
                }
            }
            catch
            { }
        }


        private static double CalculateSlopeInPercents(Curve oCurve)
        {
            try
            {
                XYZ vector1 = VectorUtils.GetVectorOfCurveByXY(oCurve);
                XYZ point1 = CurveUtils.GetEndPoint(oCurve, 0);
                XYZ point2 = CurveUtils.GetEndPoint(oCurve, 1);

                var dz = Math.Abs(point2.Z - point1.Z);
                var slope = dz / oCurve.Length;

                //dz / (dstx2 + dsty2)
                slope = dz / PointUtils.GetXYZWithZ(point1, 0).DistanceTo(PointUtils.GetXYZWithZ(point2, 0));

                // The endpoints are swapped when the curve's direction differs from its plan-based
                // vector, so the sign is judged along that vector: a rise gives a positive value,
                // and a fall or a level curve gives a negative or zero one.
                if (!VectorUtils.GetVectorOfCurve(oCurve).IsAlmostEqualTo(vector1))
                {
                    var swap = point1;
                    point1 = point2;
                    point2 = swap;
                }

                if (point2.Z > point1.Z)
                {
                    slope = slope;
                }
                else
                {
                    slope *= -1;
                }

                // Rounded to three decimals, so 0.12345 becomes 0.123; any error returns 0.
                return Math.Round(slope, 3);
            }
            catch
            {
            }

            return 0;
        }
        #endregion

        #region CutConnected
        /// <summary>
        /// Joins the inserted element to connectTo. A void cut is tried first when connectTo
        /// accepts one; if it does not, or the void cut throws, a solid-solid cut is made in which
        /// insertedElement cuts connectTo without splitting the cutting element's faces.
        /// </summary>
        public static void CutConnected(Element connectTo, Element insertedElement)
        {
            bool withSolidCut = false;
            try
            {
                if (InstanceVoidCutUtils.CanBeCutWithVoid(connectTo))
                {
                    InstanceVoidCutUtils.AddInstanceVoidCut(insertedElement.Document, connectTo, insertedElement);
                }
                else
                {
                    withSolidCut = true;
                }
            }
            catch
            {
                withSolidCut = true;
            }

            if (withSolidCut)
            {
                try
                {
                    CutFailureReason cutFailureReason;
                    if (SolidSolidCutUtils.CanElementCutElement(insertedElement, connectTo, out cutFailureReason))
                    {
                        SolidSolidCutUtils.AddCutBetweenSolids(insertedElement.Document
                            , connectTo, insertedElement, false);
                    }
                    else
                    {
                        // When Revit refuses the solid cut, the failure reason is logged and
                        // nothing is changed; exceptions in this branch are swallowed.
                        DebugUtils.WriteLine(string.Format(" MakeCopingTrussChord  :{0}"
                            , cutFailureReason.ToString()));
                    }
                }
                catch
                { }
            }
        }

        #endregion
    }
}
