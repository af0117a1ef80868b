/*
 * Writes load values onto framing elements, taking them from framing instances whose family name
 * begins with "PKE" that meet each element. For every given element with a straight location line,
 * it finds same-level instances whose start or end location mark equals the element's own location
 * mark. It intersects their lines with the element's line and sorts them by which side of the
 * element they run toward. On each side, the instance with the largest "g" wins. The winners' g,
 * q_er, g_fl and q values, plus an eccentricity built from their extension, go into the element's
 * *_max and *_min parameters, and the larger g always goes to *_max.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using NordeMex.Geometry;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls.DefineConnections
{
    public class SetLoad
    {
        /// <summary>
        /// The UI application is kept only to reach the active document when the framing instances
        /// are collected.
        /// </summary>
        private UIApplication _uiApp;

        public SetLoad(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        /// <summary>
        /// Elements whose location curve is not a Line get no parameters written at all, not even
        /// Beam_Slab_Good_Coop.
        /// </summary>
        public void SetLoads(HashSet<ElementInfoCS> elementsInfo, string accordingTo, bool goodCooperation)
        {
            int processedCount = 0;
            string mark = Tallenex.Mui.Localization.GetString("labelElement");
            // All structural framing family instances in the active document are collected once.
            // This one collection is then searched again for every element in the loop.
            var FamilyInstances = CollectorUtils.GetElementsByTypeAndCategory(_uiApp.ActiveUIDocument.Document, typeof(FamilyInstance), BuiltInCategory.OST_StructuralFraming);
            // These three parameter names link the members: an element's Location Mark is matched
            // against the Start Location Mark and End Location Mark of the instances.
            string FramingLocationMark = "Location Mark";
            string FramingStartLocationMark = "Start Location Mark";
            string FramingEndLocationMark = "End Location Mark";
            foreach (var ei in elementsInfo)
            {
                var selectedElem = ei.Element;
                try
                {
                    if (true)
                    {
                        processedCount = processedCount + 1;
                        string FramingNeeded;

                        // The "b" value is read from the element's type, not from the instance,
                        // and acts as the full width in the e = b/2 - extension/2 formula below.
                        var typElem = CollectorUtils.GetElement(selectedElem.Document, selectedElem.GetTypeId());
                        double thicknessElement = typElem.GetParameterValueAsDoubleNotNullable("b");
                        FramingNeeded = selectedElem.GetParameterValueString(FramingLocationMark);
                        var levelElem = ei.Level;
                        var locationCurveElem = LocationUtils.GetLocationCurveCurve(selectedElem);
                        if (locationCurveElem is Line)
                        {
                            // The element's start-to-end vector fixes which side counts as
                            // Positive and which as Negative when the other members' directions
                            // are compared against it.
                            var directionVectorElement = CurveUtils.GetEndPoint(locationCurveElem, 1) - CurveUtils.GetEndPoint(locationCurveElem, 0);
                            // Both trackers start at double.MinValue, so any real g wins the first
                            // comparison. A side with no candidate keeps MinValue, which drives
                            // the branch choice at the mingr >= maxgr test.
                            double maxgr = double.MinValue;
                            double mingr = double.MinValue;
                            FamilyInstance famInstmax = null;
                            FamilyInstance famInstmin = null;
                            double? eemax = null;
                            double? eemin = null;
                            // The query is deferred, so it is evaluated when the foreach below
                            // enumerates it. It keeps only PKE-family instances on the element's
                            // level whose start or end mark equals the element's Location Mark.
                            var FamInstancesGood = from item in FamilyInstances
                                                   let familyInstance = item as FamilyInstance
                                                   let familyInstanceInfo = new ElementInfoCS(familyInstance, true)
                                                   let familyName = familyInstance.Symbol.Family.Name
                                                   let flm = item.GetParameterValueString(FramingLocationMark)
                                                   let flmStart = item.GetParameterValueString(FramingStartLocationMark)
                                                   let flmEnd = item.GetParameterValueString(FramingEndLocationMark)
                                                   let level = familyInstanceInfo.Level
                                                   let locationCurveCurve = LocationUtils.GetLocationCurveCurve(familyInstance)
                                                   let startPoint = CurveUtils.GetEndPoint(locationCurveCurve, 0)
                                                   let endPoint = CurveUtils.GetEndPoint(locationCurveCurve, 1)
                                                   where familyName.StartsWith("PKE", StringComparison.Ordinal) && level == levelElem && (FramingNeeded == flmStart || FramingNeeded == flmEnd)
                                                   select new
                                                   {
                                                       familyInstance,
                                                       id = familyInstance.Id.IntegerValue,
                                                       familyName,
                                                       flm,
                                                       flmStart,
                                                       flmEnd,
                                                       level,
                                                       startPoint,
                                                       endPoint,
                                                       locationCurveCurve
                                                   };
                            foreach (var piece in FamInstancesGood)
                            {
                                // Instances that have no "g" value are skipped entirely.
                                var grElement = piece.familyInstance.GetParameterValueAsDoubleNullable("g");
                                if (grElement.HasValue)
                                {
                                    // A null result means the two lines have no intersection
                                    // point, and that instance is then ignored.
                                    var intPoint = IntersectionUtils.GetLinesIntersectionPoint(piece.locationCurveCurve as Line, locationCurveElem as Line);
                                    if (intPoint != null)
                                    {
                                        XYZ proectedOnCurveDirection;
                                        double extension;
                                        // The end nearer the intersection is the one resting on
                                        // the element. For example, if the intersection is 0.1
                                        // from the start and 4 from the end, the direction points
                                        // toward the end point and Start Extension is used.
                                        if (intPoint.DistanceTo(piece.startPoint) < intPoint.DistanceTo(piece.endPoint))
                                        {
                                            proectedOnCurveDirection = (piece.endPoint - intPoint).Normalize();
                                            extension = piece.familyInstance.GetParameterValueAsDoubleNotNullable("Start Extension");
                                        }
                                        else
                                        {
                                            proectedOnCurveDirection = (piece.startPoint - intPoint).Normalize();
                                            extension = piece.familyInstance.GetParameterValueAsDoubleNotNullable("End Extension");
                                        }
                                        // Only Positive and Negative results are recorded; any
                                        // other result is ignored. Because the test uses a strict
                                        // >, the first instance found keeps its place when two
                                        // instances share the same g.
                                        VectorDirection vd = directionVectorElement.GetVectorDirection(proectedOnCurveDirection);
                                        switch (vd)
                                        {
                                            case VectorDirection.Positive:
                                                if (grElement > maxgr)
                                                {
                                                    maxgr = grElement.Value;
                                                    famInstmax = piece.familyInstance;
                                                    eemax = extension;
                                                }
                                                break;
                                            case VectorDirection.Negative:
                                                if (grElement > mingr)
                                                {
                                                    mingr = grElement.Value;
                                                    famInstmin = piece.familyInstance;
                                                    eemin = extension;
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                            // This flag is written for every element that has a line location,
                            // whether or not any candidates were found.
                            selectedElem.SetParameterValue("Beam_Slab_Good_Coop", goodCooperation);
                            // The side with the larger g fills the *_max parameters. For example,
                            // if the Negative side has g=7 and the Positive side has g=5, then
                            // g_max=7 comes from famInstmin and g_min=5 comes from famInstmax. If
                            // neither side found anything, both values are still MinValue, this
                            // branch is taken, and both null checks skip.
                            if (mingr >= maxgr)
                            {
                                if (famInstmin != null)
                                {
                                    selectedElem.SetParameterValue("g_max", mingr);
                                    selectedElem.SetParameterValue("q_er_max", famInstmin.GetParameterValue("q_er"));
                                    selectedElem.SetParameterValue("g_fl_max", famInstmin.GetParameterValue("g_fl"));
                                    selectedElem.SetParameterValue("q_max", famInstmin.GetParameterValue("q"));
                                    // Eccentricity is half the width minus half the extension. For
                                    // example, b=0.6 and extension 0.2 give 0.3 - 0.1 = 0.2.
                                    selectedElem.SetParameterValue("e_max", thicknessElement / 2 - (eemin / 2));
                                }
                                if (famInstmax != null)
                                {
                                    selectedElem.SetParameterValue("g_min", maxgr);
                                    selectedElem.SetParameterValue("q_er_min", famInstmax.GetParameterValue("q_er"));
                                    selectedElem.SetParameterValue("g_fl_min", famInstmax.GetParameterValue("g_fl"));
                                    selectedElem.SetParameterValue("q_min", famInstmax.GetParameterValue("q"));
                                    selectedElem.SetParameterValue("e_min", thicknessElement / 2 - (eemax / 2));
                                }
                            }
                            else
                            {
                                // This branch runs when only the Positive side has a candidate,
                                // because mingr is still MinValue. In that case g_max comes from
                                // that side, and the *_min values written below are then zeroed.
                                if (famInstmax != null)
                                {
                                    selectedElem.SetParameterValue("g_max", maxgr);
                                    selectedElem.SetParameterValue("q_er_max", famInstmax.GetParameterValue("q_er"));
                                    selectedElem.SetParameterValue("g_fl_max", famInstmax.GetParameterValue("g_fl"));
                                    selectedElem.SetParameterValue("q_max", famInstmax.GetParameterValue("q"));
                                    selectedElem.SetParameterValue("e_max", thicknessElement / 2 - (eemax / 2));
                                }
                                if (famInstmin != null)
                                {
                                    selectedElem.SetParameterValue("g_min", mingr);
                                    selectedElem.SetParameterValue("q_er_min", famInstmin.GetParameterValue("q_er"));
                                    selectedElem.SetParameterValue("g_fl_min", famInstmin.GetParameterValue("g_fl"));
                                    selectedElem.SetParameterValue("q_min", famInstmin.GetParameterValue("q"));
                                    selectedElem.SetParameterValue("e_min", thicknessElement / 2 - (eemin / 2));
                                }
                            }
                            // If either side has no candidate, the *_min values are reset to zero.
                            // This overwrites any *_min values written just above from the single
                            // side that was found.
                            if (famInstmax == null || famInstmin == null)
                            {
                                selectedElem.SetParameterValue("g_min", 0d);
                                selectedElem.SetParameterValue("q_er_min", 0d);
                                selectedElem.SetParameterValue("g_fl_min", 0d);
                                selectedElem.SetParameterValue("q_min", 0d);
                                selectedElem.SetParameterValue("e_min", 0d);
                            }
                            // Only when no candidate was found on either side are the *_max values
                            // also zeroed, so the element ends with all ten load values at zero.
                            if (famInstmax == null && famInstmin == null)
                            {
                                selectedElem.SetParameterValue("g_max", 0d);
                                selectedElem.SetParameterValue("q_er_max", 0d);
                                selectedElem.SetParameterValue("g_fl_max", 0d);
                                selectedElem.SetParameterValue("q_max", 0d);
                                selectedElem.SetParameterValue("e_max", 0d);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An element that throws is skipped, and processing continues with the next
                    // element in the set.
                    continue;
                }

            }
        }
        /// <summary>
        /// Sets the eight g, q_er, g_fl and q parameters to zero. It leaves e_max, e_min and
        /// Beam_Slab_Good_Coop unchanged.
        /// </summary>
        private void SetDefaultValues(Element element)
        {
            element.SetParameterValue("g_max", 0d);
            element.SetParameterValue("q_er_max", 0d);
            element.SetParameterValue("g_fl_max", 0d);
            element.SetParameterValue("q_max", 0d);
            element.SetParameterValue("g_min", 0d);
            element.SetParameterValue("q_er_min", 0d);
            element.SetParameterValue("g_fl_min", 0d);
            element.SetParameterValue("q_min", 0d);
        }
    }
}
