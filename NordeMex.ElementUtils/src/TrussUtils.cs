/*
 * Helpers that read and build Revit trusses: flatten a truss into member elements, sort its beam
 * members into chords and webs by volume and structural usage, group member location curves into
 * junction hubs, find non-structural face-hosted instances near an element, and test metal and
 * chord flags. Truss member ids are resolved through CollectorUtils.GetElement, and
 * CollectAllTrussJunctions relies on ExtractLocationCurvesForTrussMembers to pair each instance
 * with its curve before it matches points to curves. Most methods swallow exceptions and return
 * what they have built so far, or a default, so callers get partial results rather than errors.
 */
using System.Linq;

namespace NordeMex.ElementUtils
{
    public class TrussUtils
    {
        /// <summary>
        /// Replaces whatever list the caller passed with a new one, so earlier contents are
        /// discarded; any exception ends the walk silently and leaves the members gathered so far.
        /// </summary>
        public static void GetAllTrussMembers(Autodesk.Revit.DB.Structure.Truss superComponent,
            ref System.Collections.Generic.List<Autodesk.Revit.DB.Element> subComponents)
        {
            
            subComponents = new System.Collections.Generic.List<Autodesk.Revit.DB.Element>();
            try
            {
                if (superComponent != null)
                {
                    // A null truss skips this loop and yields an empty list rather than an error.
                    foreach (Autodesk.Revit.DB.ElementId memberId in superComponent.Members)
                    {
                        Autodesk.Revit.DB.Element member = NordeMex.ElementUtils.CollectorUtils.GetElement(superComponent.Document, memberId);
                        if (member != null)
                        {
                            Autodesk.Revit.DB.FamilyInstance inst = member as Autodesk.Revit.DB.FamilyInstance;
                            System.Collections.Generic.List<Autodesk.Revit.DB.Element> memberSubComponents = 
                                NordeMex.ElementUtils.SubComponentsUtils.GetSubComponents(inst);
                            // A member with subcomponents is handed to
                            // GetAllLowestLevelSubcomonents with the shared list. A member with
                            // none, or one that is not a FamilyInstance, is added itself.
                            if (inst != null && memberSubComponents != null && memberSubComponents.Count > 0)
                            {
                                NordeMex.ElementUtils.SubComponentsUtils.GetAllLowestLevelSubcomonents((Autodesk.Revit.DB.Element)inst, ref subComponents, false);
                            }
                            else
                            {
                                // Checks the id first so that a member already collected through
                                // another member's subcomponents is not added twice.
                                if (!subComponents.Any(x => x.Id == member.Id))
                                {
                                    subComponents.Add(member);
                                } 
                            }
                        }
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Unlike the other helpers this has no try/catch, so a null truss or a failing lookup
        /// throws to the caller; all five ref lists are replaced with new ones first.
        /// </summary>
        public static void GetTrussMembers(Autodesk.Revit.DB.Structure.Truss truss,
            ref System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> allMembers,
            ref System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> nonZeroVolumeAllMembers,
            ref System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> nonZeroVolumeChords,
            ref System.Collections.Generic.List<int> nonZeroVolumeChordsIds,
            ref System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> nonZeroVolumeWebs)
        {            
            allMembers = new System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance>();
            nonZeroVolumeAllMembers = new System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance>();
            nonZeroVolumeChords = new System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance>();
            nonZeroVolumeChordsIds = new System.Collections.Generic.List<int>();
            nonZeroVolumeWebs = new System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance>();

            // Only members that resolve to a FamilyInstance and pass BeamUtils.isBeam are counted;
            // any other member appears in none of the lists.
            foreach (Autodesk.Revit.DB.ElementId memberId in truss.Members)
            {
                Autodesk.Revit.DB.FamilyInstance inst =
                    NordeMex.ElementUtils.CollectorUtils.GetElement(truss.Document, memberId) as Autodesk.Revit.DB.FamilyInstance;
                if (inst != null && NordeMex.ElementUtils.BeamUtils.isBeam(inst) == true)
                {
                    allMembers.Add(inst);
                    // Volume is compared to zero through IsDoublesEqual rather than with ==, so
                    // near-zero volumes also count as zero and are kept out of every nonZeroVolume
                    // list.
                    if (NordeMex.Utilities.DoubleUtilities.IsDoublesEqual(0.0,
                        NordeMex.ElementUtils.VolumeUtils.GetElementVolume(inst)) == false)
                    {
                        nonZeroVolumeAllMembers.Add(inst);

                        // A non-zero-volume member whose usage is neither TrussChord nor TrussWeb
                        // stays only in nonZeroVolumeAllMembers.
                        if (inst.StructuralUsage == Autodesk.Revit.DB.Structure.StructuralInstanceUsage.TrussChord)
                        {
                            nonZeroVolumeChords.Add(inst);
                            // Added together with the chord above, so nonZeroVolumeChordsIds keeps
                            // the same order and count as nonZeroVolumeChords.
                            nonZeroVolumeChordsIds.Add(inst.Id.IntegerValue);
                        }
                        else if (inst.StructuralUsage == Autodesk.Revit.DB.Structure.StructuralInstanceUsage.TrussWeb)
                        {
                            nonZeroVolumeWebs.Add(inst);
                        }
                    }
                }

            }


        }

        /// <summary>
        /// Returns one hub per distinct point taken from the members' location curves, each hub
        /// holding every member whose curve passes that point; the instance–curve pairs are also
        /// handed back through the ref list.
        /// </summary>
        public static System.Collections.Generic.List<NordeMex.ElementUtils.StorageClasses.ZaltezaHub> CollectAllTrussJunctions(System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> members, 
            ref System.Collections.Generic.List<NordeMex.ElementUtils.StorageClasses.FamilyInstanceCurve> memebersLocationCurves)
        {
            System.Collections.Generic.List<NordeMex.ElementUtils.StorageClasses.ZaltezaHub> allHubs =
                new System.Collections.Generic.List<NordeMex.ElementUtils.StorageClasses.ZaltezaHub>();
            try
            {
                // Assigned before any geometry work, so the caller gets the curves even if
                // building hubs fails later.
                memebersLocationCurves = 
                    NordeMex.ElementUtils.TrussUtils.ExtractLocationCurvesForTrussMembers(members);

                if (memebersLocationCurves != null && memebersLocationCurves.Count > 0)
                {
					System.Collections.Generic.List<Autodesk.Revit.DB.Curve> locationCurves = memebersLocationCurves
                        .Where(c => c.CurveOfInstance != null)
                        .Select(c => c.CurveOfInstance).ToList();
					// GetDistinctPoints below merges points that several members share. For
					// example, two members meeting at one node give one point, not two, and so one
					// hub.
					System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> allPoints 
                        = NordeMex.Geometry.CurveArrayUtils.GetAllPoints(locationCurves);
                    if (allPoints != null && allPoints.Count > 0)
                    {
						System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> distPoints 
                            = NordeMex.Geometry.PointUtils.GetDistinctPoints(allPoints);
                        if (distPoints != null && distPoints.Count > 0)
                        {
                            foreach (Autodesk.Revit.DB.XYZ junction in distPoints)
                            {
                                try
                                {
                                    NordeMex.ElementUtils.StorageClasses.ZaltezaHub  joint 
                                        = new NordeMex.ElementUtils.StorageClasses.ZaltezaHub();
                                    joint.Point = junction;
                                    // The test is done against every curve, not just the curves
                                    // that produced the point, so a hub lists all members whose
                                    // curve IsOnCurveByDistance accepts at that point. Two members
                                    // sharing an end give a hub with both instances.
                                    joint.ElementsInHub.AddRange(
                                        memebersLocationCurves.Where(x => NordeMex.Geometry.CurveUtils.IsOnCurveByDistance(x.CurveOfInstance, junction))
                                        .Select(x => x.InstanceElement)
                                        .ToList());
                                    // An exception for one point skips only that hub; the other
                                    // points are still processed.
                                    allHubs.Add(joint);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }

            }
            catch
            {

            }

            // On an outer failure this is the list of hubs built before the exception, possibly
            // empty, never null.
            return allHubs;
        }

        /// <summary>
        /// Pairs each instance with its location curve and skips null instances and instances
        /// without a curve. A null members list throws inside the try and gives an empty result.
        /// </summary>
        public static System.Collections.Generic.List<NordeMex.ElementUtils.StorageClasses.FamilyInstanceCurve> ExtractLocationCurvesForTrussMembers(
            System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> members)            
        {
            System.Collections.Generic.List<NordeMex.ElementUtils.StorageClasses.FamilyInstanceCurve> locationCurves =
                new System.Collections.Generic.List<NordeMex.ElementUtils.StorageClasses.FamilyInstanceCurve>();
            try
            {

                foreach (Autodesk.Revit.DB.FamilyInstance inst in members)
                {
                    if (inst != null)
                    {
                        Autodesk.Revit.DB.Curve curveElement = NordeMex.Geometry.LocationUtils.GetLocationCurveCurve(inst);
                        if (curveElement != null)
                        {
                            locationCurves.Add(new NordeMex.ElementUtils.StorageClasses.FamilyInstanceCurve(inst, curveElement));
                        }

                    }
                }
            }
            catch
            {

            }

            return locationCurves;

        }

        /// <summary>
        /// Dereferences trussType and trussSkechPlane before the call, so passing null for either
        /// throws here without being caught.
        /// </summary>
        public static Autodesk.Revit.DB.Structure.Truss NewTruss(Autodesk.Revit.DB.Document document,
            Autodesk.Revit.DB.Structure.TrussType trussType,
            Autodesk.Revit.DB.SketchPlane trussSkechPlane,
            Autodesk.Revit.DB.Curve trussCurve)
        {
            return NewTruss(document, trussType.Id, trussSkechPlane.Id, trussCurve);
        }

        public static Autodesk.Revit.DB.Structure.Truss NewTruss(Autodesk.Revit.DB.Document document,
            Autodesk.Revit.DB.ElementId trussTypeId,
            Autodesk.Revit.DB.ElementId trussSkechPlaneId,
            Autodesk.Revit.DB.Curve trussCurve)
        {
            // Truss.Create changes the model, so the caller must have an open Revit transaction on
            // this document.
            return Autodesk.Revit.DB.Structure.Truss.Create(document, trussTypeId, trussSkechPlaneId, trussCurve);
        }

        /// <summary>
        /// Returns null, not an empty list, when no face-hosted instance is found or when any step
        /// fails, so callers must check for null.
        /// </summary>
        public static System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> GetFaceBasedHostedElements(Autodesk.Revit.DB.Document document,
            Autodesk.Revit.DB.Element element,
            System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> toExclude)
        {
            System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> faceBaseHosted = null;
            try
            {
                // A null view asks for the model bounding box; the query then searches elements
                // whose bounding boxes intersect this outline.
                Autodesk.Revit.DB.Outline outline = NordeMex.Geometry.BoundingBoxUtils.GetOutline(element.get_BoundingBox(null));
                if (outline != null)
                {
                    try
                    {
						// Only non-structural elements are kept, so truss members and other
						// structural framing are left out of the search.
						Autodesk.Revit.DB.ElementStructuralTypeFilter structuralFilter = new Autodesk.Revit.DB.ElementStructuralTypeFilter(Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
						Autodesk.Revit.DB.BoundingBoxIntersectsFilter bbFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(outline);
                        
						Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(document).WhereElementIsNotElementType();
                        // Exclusion is applied only for a non-empty list; a null or empty
                        // toExclude means nothing is excluded.
                        if (toExclude != null && toExclude.Count > 0)
                        {
                            collector.Excluding(toExclude);
                        }
						Autodesk.Revit.DB.LogicalAndFilter finalFilter = new Autodesk.Revit.DB.LogicalAndFilter(bbFilter, structuralFilter);
						System.Collections.Generic.List<Autodesk.Revit.DB.Element> allIntersectElements = 
                            collector.WherePasses(finalFilter).ToList();

                        if (allIntersectElements != null && allIntersectElements.Count > 0)
                        {
							System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> allIntersectList = NordeMex.ElementUtils.GeneralUtils.ConvertToList(allIntersectElements);
							// An instance counts as face-hosted when it has both a host and a host
							// face; instances hosted to a level or an element without a face are
							// dropped.
							System.Collections.Generic.List<Autodesk.Revit.DB.FamilyInstance> allFaceHosted = allIntersectList
                                .Where(h => h.Host != null && h.HostFace != null)
                                .ToList();
                            if (allFaceHosted != null && allFaceHosted.Count() > 0)
                            {
                                faceBaseHosted = allFaceHosted.ToList();
                            }
                            else
                            {
                                faceBaseHosted = null;
                            }
                            
                        }

                    }
                    catch
                    {
                        faceBaseHosted = null;
                    }
                }
            }
            catch
            {
                faceBaseHosted = null;
            }

            return faceBaseHosted;
        }

        /// <summary>
        /// True as soon as one truss type reports the metal flag; a null list or an exception while
        /// checking gives false.
        /// </summary>
        public static bool AnyTrussIsMetal(System.Collections.Generic.List<Autodesk.Revit.DB.Structure.Truss> trussed)
        {
            try
            {
                return trussed.Any(x => IsMetalTrussByMetalTrussParam(x.TrussType));
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Reads the boolean "Metal Truss" parameter from the truss type; if reading fails the
        /// result is false, the same as a missing flag.
        /// </summary>
        public static bool IsMetalTrussByMetalTrussParam(Autodesk.Revit.DB.Structure.TrussType trussType)
        {
            bool isMetal = false;
            try
            {
                isMetal = NordeMex.ElementUtils.ParameterUtils.GetParameterValueAsBooleanNotNullable(trussType, "Metal Truss");
            }
            catch
            {
            }
            return isMetal;
        }

        /// <summary>
        /// GetTrussMemberInfo throws for an element that is not a member of this truss, and a null
        /// chord also throws; both are caught and give false.
        /// </summary>
        public static bool IsTopChord(Autodesk.Revit.DB.Structure.Truss truss, Autodesk.Revit.DB.FamilyInstance chord)
        {
            try
            {
                Autodesk.Revit.DB.Structure.TrussMemberInfo info = truss.GetTrussMemberInfo(chord.Id);
                if (info.memberTypeKey == Autodesk.Revit.DB.Structure.TrussMemberType.TopChord)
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
        /// Same pattern as IsTopChord but tests for BottomChord; a web, a top chord, a non-member
        /// or a failing lookup all give false.
        /// </summary>
        public static bool IsBottomChord(Autodesk.Revit.DB.Structure.Truss truss, Autodesk.Revit.DB.FamilyInstance chord)
        {
            try
            {
                Autodesk.Revit.DB.Structure.TrussMemberInfo info = truss.GetTrussMemberInfo(chord.Id);
                if (info.memberTypeKey == Autodesk.Revit.DB.Structure.TrussMemberType.BottomChord)
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
    }
}
