/*
 * Records an MEP curve, the end points it had when the record was made, and the curves later split
 * from it. Static helpers keep a list of such records. A record matches a curve only when both its
 * Id integer value and its UniqueId agree. GetPipeByPointOnLocationLine then picks, among the main
 * curve and its parts, the one a given point lies on.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using NordeMex.Geometry;
using FenveRex.Extentions.Common.Openings.Serialization;
using NordeMex.ElementUtils.StorageClasses;

namespace FenveRex.Extentions.Common.Openings
{
    public class SplitedMepCurveInfo
    {
        public MEPCurve mainMepCurve;
        public XYZPoint mainMepCurveStartP;
        public XYZPoint mainMepCurveEndP;
        public List<MEPCurve> splitedParts = new List<MEPCurve>();

        public SplitedMepCurveInfo()
        {

        }

        /// <summary>
        /// Reads the location curve's end points at index 0 and 1 once. A location that is not a
        /// LocationCurve makes the cast yield null, and reading Curve then throws.
        /// </summary>
        public SplitedMepCurveInfo(MEPCurve mainCurve)
        {
            this.mainMepCurve = mainCurve;
            var curve = (this.mainMepCurve.Location as LocationCurve).Curve;
            this.mainMepCurveStartP = new XYZPoint(CurveUtils.GetEndPoint(curve, 0));
            this.mainMepCurveEndP = new XYZPoint(CurveUtils.GetEndPoint(curve, 1));
        }

        public void AddSplit(MEPCurve split)
        {
            splitedParts.Add(split);
        }

        /// <summary>
        /// The main curve is tested first, then the parts in insertion order, and the first curve
        /// containing the point wins. Null means the point is on none of them.
        /// </summary>
        public MEPCurve GetPipeByPointOnLocationLine(XYZ point)
        {
            var curve = (this.mainMepCurve.Location as LocationCurve).Curve;
            if (CurveUtils.IsOnCurve(curve, point))
            {
                return mainMepCurve;
            }
            else
            {
                foreach (var pipePart in splitedParts)
                {
                    var pipePartCurve = (pipePart.Location as LocationCurve).Curve;
                    if (CurveUtils.IsOnCurve(pipePartCurve, point))
                    {
                        return pipePart;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null record is ignored. A null list is created through ref, so the caller's variable
        /// receives it. A matching record has its parts list replaced, not merged, and keeps its
        /// own main curve and end points. A record with no match is appended.
        /// </summary>
        public static void UpdateAddSplitParts(ref List<SplitedMepCurveInfo> splitedMepCurvesInfo, SplitedMepCurveInfo splitedMepCurveInfo)
        {
            if (splitedMepCurveInfo != null)
            {
                if (splitedMepCurvesInfo == null)
                {
                    splitedMepCurvesInfo = new List<SplitedMepCurveInfo>();
                }

                var found = false;

                foreach (var pipeInfo in splitedMepCurvesInfo)
                {
                    if (pipeInfo != null && pipeInfo.mainMepCurve != null &&
                                pipeInfo.mainMepCurve.Id.IntegerValue == splitedMepCurveInfo.mainMepCurve.Id.IntegerValue &&
                                pipeInfo.mainMepCurve.UniqueId == splitedMepCurveInfo.mainMepCurve.UniqueId)
                    {
                        pipeInfo.splitedParts = splitedMepCurveInfo.splitedParts;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    splitedMepCurvesInfo.Add(splitedMepCurveInfo);
                }
            }
        }

        /// <summary>
        /// Adds a part only to an already registered record. If none matches, the part is dropped
        /// and a newly created list stays empty.
        /// </summary>
        public static void AddSplitPart(ref List<SplitedMepCurveInfo> splitedMepCurvesInfo, MEPCurve mainCurve, MEPCurve splitPart)
        {
            if (mainCurve != null && splitPart != null)
            {
                if (splitedMepCurvesInfo == null)
                {
                    splitedMepCurvesInfo = new List<SplitedMepCurveInfo>();
                }
                foreach (var pipeInfo in splitedMepCurvesInfo)
                {
                    if (pipeInfo != null && pipeInfo.mainMepCurve != null &&
                                pipeInfo.mainMepCurve.Id.IntegerValue == mainCurve.Id.IntegerValue &&
                                pipeInfo.mainMepCurve.UniqueId == mainCurve.UniqueId)
                    {
                        pipeInfo.AddSplit(splitPart);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the registered record for mainCurve. If there is none, it returns a new record
        /// that is not added to the list, so storing it needs UpdateAddSplitParts.
        /// </summary>
        public static SplitedMepCurveInfo GetSplitedMepCurveInfo(
            List<SplitedMepCurveInfo> splitedMepCurvesInfo, MEPCurve mainCurve)
        {
            SplitedMepCurveInfo result = null;
            try
            {
                if (mainCurve != null && splitedMepCurvesInfo != null && splitedMepCurvesInfo.Count > 0)
                {
                    foreach (var pipeInfo in splitedMepCurvesInfo)
                    {
                        if (pipeInfo != null && pipeInfo.mainMepCurve != null &&
                                pipeInfo.mainMepCurve.Id.IntegerValue == mainCurve.Id.IntegerValue &&
                                pipeInfo.mainMepCurve.UniqueId == mainCurve.UniqueId)
                        {
                            result = pipeInfo;
                            break;
                        }
                    }
                }

            }
            catch
            { }
            // The fallback is built outside the try, so an exception from the constructor reaches
            // the caller. Null is returned only when mainCurve is null.
            if (result == null)
            {
                if (mainCurve != null)
                    result = new SplitedMepCurveInfo(mainCurve);
            }
            return result;
        }
    }
}
